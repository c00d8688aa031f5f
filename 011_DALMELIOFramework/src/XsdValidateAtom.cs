/*
 * Checks an XML file against an XSD through XmlSchemaHelper.CheckXmlValidate.
 */
namespace DALMELIO.Framework
{
    public class XsdValidateAtom
    {
        public void Validate(string xml, string xsd)
        {
            XmlSchemaHelper.CheckXmlValidate(xml, xsd);
        }
    }
}
