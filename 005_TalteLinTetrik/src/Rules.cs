/*
 * Loads the game's tuning data: the shape list from Shapes.xml, the three AI difficulty profiles
 * from their own files, and the physics, tolerance and timing values that FillObject copies from
 * the Rules section of Rules.xml.
 */
using System.Xml;
using TalteLin.Utilities.Xml;

namespace TalteLin.Tetrik
{
	internal class Rules
	{
		public readonly Shape[] Shapes;

		public readonly AIData AIEasy;
		public readonly AIData AINormal;
		public readonly AIData AIHard;
		public readonly System.Drawing.SizeF BlockSize;

		public readonly float InitialForce;
		public readonly float FinalForce;
		public readonly float SmallestVelocity;
		public readonly float ControlledSpeedMultiplier;
		public readonly float CollisionTolerance;
		public readonly float PlacementTolerance;
		public readonly float MovementTolerance;
		public readonly float RotationTolerance;
		public readonly float CompletionForceBonus;
		public readonly int TieWaitFrames;
		public readonly int TieCountdownFrames;

		public Rules(Game game)
		{
			XmlFile rulesFile = new XmlFile("Rules.xml");
			XmlFile shapesFile = new XmlFile("Shapes.xml");

			// Shapes keep the order of the child nodes, and players pick from them by index.
			Shapes = loadShapes(game, shapesFile);

			AIEasy = new AIData(game, "AIEasy.xml");
			AINormal = new AIData(game, "AINormal.xml");
			AIHard = new AIData(game, "AIHard.xml");

			rulesFile.FillObject("Rules", this, true, true);
		}

		private Shape[] loadShapes(Game game, XmlFile shapesFile)
		{
			XmlNode shapesNode = shapesFile.ReadXmlNode("Shapes");
			// One Shape per child node of the Shapes element, whatever its node type.
			Shape[] shapes = new Shape[shapesNode.ChildNodes.Count];

			for(int i = 0; i < shapesNode.ChildNodes.Count; ++i)
			{
				shapes[i] = new Shape(game, shapesNode.ChildNodes[i]);
			}

			return shapes;
		}
	}
}
