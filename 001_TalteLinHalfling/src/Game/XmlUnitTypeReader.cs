/*
 * Hooks UnitType into XML object reading: each reader built here accepts only the UnitType type
 * and reads nodes through UnitType.FromXml, passing along the settings provider given at
 * construction.
 */
using System;
using System.Xml;
using TalteLin.Utilities;
using TalteLin.Utilities.Xml;

namespace TalteLin.Halfling.Game
{
	internal class XmlUnitTypeReader
	{
		
		public XmlUnitTypeReader(IUnitSettingsProvider usp)
		{
			this.usp = usp;
		}
		
		public XmlObjectReader XmlObjectReader
		{
			get
			{
				// Each access builds a new reader, so its two handlers are attached once per
				// reader and never stack on a shared instance.
				XmlObjectReader r = new XmlObjectReader();
				r.CheckTypeMatch += new TypeReaderRetBoolDelegate(xmlCheck);
				r.ReadFromXml += new ReaderNodeTypeRetObjectDelegate(xmlRead);
				return r;
			}
		}
		
		
		bool xmlCheck(Type t, XmlDataReader reader)
		{
			return t == typeof(UnitType);
		}
		
		object xmlRead(XmlDataReader r, XmlNode n, Type t)
		{
			return UnitType.FromXml(usp, r, n);
		}
		
		private IUnitSettingsProvider usp;
	}
}
