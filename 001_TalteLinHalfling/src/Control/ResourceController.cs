using System;
using System.Xml;
using TalteLin.Halfling.Audio;
using TalteLin.Halfling.Graphics;
using TalteLin.Halfling.Input;
using TalteLin.Halfling.Text;
using TalteLin.Utilities.Xml;
using SD = System.Drawing;

namespace TalteLin.Halfling.Control
{
	/// <summary>
	/// Controls all resources. This keeps track of all Images and Sounds
	/// created by the user. It also provides the XmlObjectReaders and
	/// XmlObjectWriters that help read and write these resources to and from
	/// XML. By loading the resources through this class, each resource is
	/// only loaded once, even when the same image or sound is used in
	/// multiple cases.
	/// </summary>
	public class ResourceController : IImageCreator, ISoundCreator
	{
		#region Fields

		// Store all created resources in their respective arraylists.
		private System.Collections.ArrayList images = new
			System.Collections.ArrayList();
		private System.Collections.ArrayList sounds = new
			System.Collections.ArrayList();

		// Store the display and the squawker.
		private Display dis;
		private Squawker squawker;

		#endregion

		#region Constructors

		/// <summary>
		/// Creates a new ResourceController with the given display and squawker.
		/// </summary>
		/// <param name="dis">The display in which to create and display the
		/// graphics hardware assets.</param>
		/// <param name="squawker">The squawker to make the audio hardware
		/// assets.</param>
		public ResourceController(Display dis, Squawker squawker)
		{
			// Both can be null. Only the methods that use them need them: file images need dis,
			// and sounds need squawker.
			this.dis = dis;
			this.squawker = squawker;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Creates the image from the given file, using magenta as the color
		/// key. This checks to see if the image has already been created. If
		/// so, the already created image will be returned. Otherwise, a new
		/// image will be created and returned.
		/// </summary>
		/// <param name="filename">The filename for the image to create.</param>
		/// <returns>An instance of the Image class.</returns>
		public Image CreateImage(string filename)
		{
			// If the file is empty, return nothing.
			if (filename == "") { return null; }

			// Find out if there is an already created image.
			Image image = FindImage(filename, SD.Color.Magenta);
			if (image != null)
			{
				// Return the already created object.
				return image;
			}

			// Create the image from the filename.
			image = dis.CreateImage(filename, SD.Color.Magenta);

			// Add the image to the list.
			AddImage(image);

			// Return the image.
			return image;
		}

		/// <summary>
		/// Creates the image from the given file. This checks to see if the
		/// image has already been created. If so, the already created image
		/// will be returned. Otherwise, a new image will be created and
		/// returned.
		/// </summary>
		/// <param name="filename">The filename for the image to create.</param>
		/// <param name="colorKey">The color key to use.</param>
		/// <returns>An instance of the Image class.</returns>
		public Image CreateImage(string filename, SD.Color colorKey)
		{
			// If the file is empty, return nothing.
			if (filename == "") { return null; }

			// Find out if there is an already created image.
			Image image = FindImage(filename, colorKey);
			if (image != null)
			{
				// Return the already created object.
				return image;
			}

			// Create the image from the filename.
			image = dis.CreateImage(filename, colorKey);

			// Add the image to the list.
			AddImage(image);

			// Return the image.
			return image;
		}

		/// <summary>
		/// Reads the object in from the given xml node. This checks to see if
		/// the object has already been created. If so, the already created
		/// object will be returned. Otherwise, a new object will be created
		/// and returned. This is the best method to use when reading encasing
		/// resources, as it helps to preserve memory and make sure the program
		/// runs smoothly.
		/// </summary>
		/// <param name="reader">The data reader to use.</param>
		/// <param name="node">The node in which the image is stored.</param>
		/// <returns>An instance of the Image class.</returns>
		public Image CreateImage(XmlDataReader reader, XmlNode node)
		{
			// Reads a filename string (and any ColorKey attribute) from the node and loads it
			// through the cache, so images read from XML are shared with CreateImage.
			return (Image) xmlReadImage(reader, node, typeof(Image));
		}

		/// <summary>
		/// Creates an empty image with the given size.
		/// </summary>
		/// <param name="size">The size of the image being created.</param>
		/// <returns>The empty image.</returns>
		public Image CreateImage(SD.Size size)
		{
			// Images made from a size or a bitmap are not cached, since they have no filename to
			// match.
			return dis.CreateImage(size);
		}

		/// <summary>
		/// Creates an image based on the bitmap.
		/// </summary>
		/// <param name="bmp">The bitmap to create the image with.</param>
		/// <returns>A newly created image.</returns>
		public Image CreateImage(SD.Bitmap bmp)
		{
			return dis.CreateImage(bmp);
		}

		/// <summary>
		/// Creates the sound from the given file. This checks to see if the
		/// sound has already been created. If so, the already created sound
		/// will be returned. Otherwise, a new sound will be created and
		/// returned.
		/// </summary>
		/// <param name="filename">The filename for the sound to create.</param>
		/// <returns>An instance of the Sound class.</returns>
		public Sound CreateSound(string filename)
		{
			// If the file is nothing, just return nothing.
			if (filename == "") { return null; }

			// Find out if there is an already created sound.
			Sound sound = FindSound(filename);
			if (sound != null)
			{
				// Return the already created object.
				return sound;
			}

			// Create the sound.
			sound = squawker.CreateSound(filename);

			// Add the sound to the list.
			AddSound(sound);

			// Return the new sound.
			return sound;
		}

		/// <summary>
		/// Reads the object in from the given xml node. This checks to see if
		/// the object has already been created. If so, the already created
		/// object will be returned. Otherwise, a new object will be created
		/// and returned. This is the best method to use when reading encasing
		/// resources, as it helps to preserve memory and make sure the program
		/// runs smoothly.
		/// </summary>
		/// <param name="reader">The data reader to use.</param>
		/// <param name="node">The node in which the sound is stored.</param>
		/// <returns>An instance of the Sound class.</returns>
		public Sound CreateSound(XmlDataReader reader, XmlNode node)
		{
			return (Sound) xmlReadSound(reader, node, typeof(Sound));
		}

		/// <summary>
		/// Writes the image to the given node.
		/// </summary>
		/// <param name="image">The image to write to the node.</param>
		/// <param name="writer">The XmlDataWriter to use.</param>
		/// <param name="node">The node to write this object too.</param>
		public void WriteImage(Image image, XmlDataWriter writer,
			XmlNode node)
		{
			xmlWriteImage(writer, node, image);
		}

		/// <summary>
		/// Writes the sound to the given node.
		/// </summary>
		/// <param name="sound">The sound to write to the node.</param>
		/// <param name="writer">The XmlDataWriter to use.</param>
		/// <param name="node">The node to write this object too.</param>
		public void WriteSound(Sound sound, XmlDataWriter writer,
			XmlNode node)
		{
			xmlWriteSound(writer, node, sound);
		}

		/// <summary>
		/// Adds the image to the list of images.
		/// </summary>
		/// <param name="image">The image to add.</param>
		public void AddImage(Image image)
		{
			// Duplicates are not checked. FindImage returns the first match.
			images.Add(image);
		}

		/// <summary>
		/// Adds the sound to the list of sounds.
		/// </summary>
		/// <param name="sound">The sound to add.</param>
		public void AddSound(Sound sound)
		{
			sounds.Add(sound);
		}

		/// <summary>
		/// Removes the image from the list of images. Only use this if you
		/// specifially need to remove an image.
		/// </summary>
		/// <param name="image">The image to remove.</param>
		public void RemoveImage(Image image)
		{
			// Removing an image only drops it from the cache; the image itself is left as it is. A
			// later CreateImage for the same file loads a new copy.
			images.Remove(image);
		}

		/// <summary>
		/// Removes the sound from the list of sounds. Only use this if you
		/// specifially need to remove a sound.
		/// </summary>
		/// <param name="sound">The sound to remove.</param>
		public void RemoveSound(Sound sound)
		{
			sounds.Remove(sound);
		}

		/// <summary>
		/// Checks to see if the arraylist has the given image. If so, the
		/// already matched up image is passed back. Otherwise, null is
		/// returned.
		/// </summary>
		/// <param name="filename">The filename to check agains.</param>
		/// <param name="colorKey">The color key to check against.</param>
		/// <returns>The image it finds.</returns>
		public Image FindImage(string filename, SD.Color colorKey)
		{
			// Loop through the images to find the correct match.
			foreach (Image image in images)
			{
				// And the mask.
				if (image.Filename == filename && image.ColorKey == colorKey)
				{
					return image;
				}
			}

			// Return nothing if none matches.
			return null;
		}

		/// <summary>
		/// Checks to see if the arraylist has the given sound. If so, the
		/// already matched up sound is passed back. Otherwise, null is
		/// returned.
		/// </summary>
		/// <param name="filename">The filename to check agains.</param>
		/// <returns>The sound it finds.</returns>
		public Sound FindSound(string filename)
		{
			// Loop through the sounds to find the correct match.
			foreach (Sound sound in sounds)
			{
				if(sound.Filename == filename)
				{
					return sound;
				}
			}

			// return nothing if none matches.
			return null;
		}

		#endregion

		#region XmlObjectReader & XmlObjectWriter

		/// <summary>
		/// Gets the XmlObjectReader for images.
		/// </summary>
		/// <return>The XmlObjectReader for images</return>
		public XmlObjectReader XmlImageReader
		{
			get
			{
				// Each get returns a new reader, so handlers added to one do not affect the
				// others.
				XmlObjectReader reader = new XmlObjectReader();
				reader.CheckTypeMatch +=
					new TypeReaderRetBoolDelegate(xmlCheckImage);
				reader.ReadFromXml +=
					new ReaderNodeTypeRetObjectDelegate(xmlReadImage);
				return reader;
			}
		}

		/// <summary>
		/// Gets the XmlObjectReader for sound.
		/// </summary>
		/// <return>The XmlObjectReader for sound</return>
		public XmlObjectReader XmlSoundReader
		{
			get
			{
				XmlObjectReader reader = new XmlObjectReader();
				reader.CheckTypeMatch +=
					new TypeReaderRetBoolDelegate(xmlCheckSound);
				reader.ReadFromXml +=
					new ReaderNodeTypeRetObjectDelegate(xmlReadSound);
				return reader;
			}
		}

		/// <summary>
		/// Gets the XmlObjectWriter for images.
		/// </summary>
		/// <returns>The XmlObjectWriter for images.</returns>
		public XmlObjectWriter XmlImageWriter
		{
			get
			{
				XmlObjectWriter writer = new XmlObjectWriter();
				writer.CheckTypeMatch +=
					new TypeWriterRetBoolDelegate(xmlCheckImage);
				writer.WriteToXml +=
					new WriterNodeObjectDelegate(xmlWriteImage);
				return writer;
			}
		}

		/// <summary>
		/// Gets the XmlObjectWriter for sounds.
		/// </summary>
		/// <returns>The XmlObjectWriter for sounds.</returns>
		public XmlObjectWriter XmlSoundWriter
		{
			get
			{
				XmlObjectWriter writer = new XmlObjectWriter();
				writer.CheckTypeMatch +=
					new TypeWriterRetBoolDelegate(xmlCheckSound);
				writer.WriteToXml +=
					new WriterNodeObjectDelegate(xmlWriteSound);
				return writer;
			}
		}

		#endregion

		#region Xml

		// Private methods to handle the xmlobjectreaders & writers

		private bool xmlCheckImage(Type t, XmlDataReader reader)
		{
			// The reader check needs the exact type, while the writer check also accepts
			// subclasses of Image.
			return (t == typeof(Image));
		}

		private bool xmlCheckSound(Type t, XmlDataReader reader)
		{
			return (t == typeof(Sound));
		}

		private object xmlReadImage(XmlDataReader r, XmlNode n, Type t)
		{
			// A color key other than magenta comes back from the ColorKey attribute.
			XmlAttribute key = n.Attributes["ColorKey"];
			if (key != null)
			{
				return CreateImage((string)r.ReadObject(n, typeof(string)),
					SD.Color.FromArgb(int.Parse(key.Value, System.Globalization.NumberStyles.HexNumber)));
			}
			return CreateImage((string)r.ReadObject(n, typeof(string)));
		}

		private object xmlReadSound(XmlDataReader r, XmlNode n, Type t)
		{
			return CreateSound((string)r.ReadObject(n, typeof(string)));
		}

		private bool xmlCheckImage(Type t, XmlDataWriter writer)
		{
			return typeof(Image).IsAssignableFrom(t);
		}

		private bool xmlCheckSound(Type t, XmlDataWriter writer)
		{
			return typeof(Sound).IsAssignableFrom(t);
		}

		private void xmlWriteImage(XmlDataWriter w, XmlNode n, object o)
		{
			Image image = (Image) o;
			// The filename is written, and a color key other than magenta as the ColorKey
			// attribute (ARGB in hex). An image with no file behind it cannot be saved to XML.
			if (image.Filename == "")
			{
				throw new HalflingException(this, "Cannot write the image "
					+ "because it has no filename.");
			}
			w.WriteObject(n, image.Filename);
			if (image.ColorKey != SD.Color.Magenta)
			{
				((XmlElement)n).SetAttribute("ColorKey", image.ColorKey.ToArgb().ToString("X8"));
			}
		}

		private void xmlWriteSound(XmlDataWriter w, XmlNode n, object o)
		{
			Sound sound = (Sound) o;
			if (sound.Filename == "")
			{
				throw new HalflingException(this, "Cannot write the sound "
					+ "because it has not filename.");
			}
			w.WriteObject(n, sound.Filename);
		}

		#endregion
	}
}
