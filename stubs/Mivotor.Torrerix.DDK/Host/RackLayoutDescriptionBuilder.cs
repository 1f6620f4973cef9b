// Stand-in for the host's rack layout builder (part of the in-memory host): writes the trays,
// tube groups, tube rectangles and their numbering that a driver adds as an XML description.
using System.Globalization;
using System.Xml.Linq;

namespace Mivotor.Torrerix.DDK.Host
{
    public class RackLayoutDescriptionBuilder : IRackLayoutDescriptionBuilder
    {
        private XElement m_Root = new XElement("RackLayout");

        public void Reset()
        {
            m_Root = new XElement("RackLayout");
        }

        public ITray AddTray(string name, double x, double y)
        {
            var tray = new XElement("Tray", new XAttribute("name", name), Number("x", x), Number("y", y));
            m_Root.Add(tray);
            return new Tray(tray);
        }

        public string Description
        {
            get { return m_Root.ToString(SaveOptions.DisableFormatting); }
        }

        private static XAttribute Number(string name, double value)
        {
            return new XAttribute(name, value.ToString("0.###", CultureInfo.InvariantCulture));
        }

        private class Tray : ITray, ITubesGroup, IRectangularTubeCollection
        {
            private readonly XElement m_Element;

            public Tray(XElement element)
            {
                m_Element = element;
            }

            public void SetRectangularForm(double width, double height)
            {
                m_Element.Add(Number("width", width), Number("height", height));
            }

            public void Rotate(double angle, double x, double y)
            {
                m_Element.Add(new XElement("Rotate", Number("angle", angle), Number("x", x), Number("y", y)));
            }

            public ITubesGroup AddTubesGroup()
            {
                return Child(new XElement("TubesGroup"));
            }

            public void SetEllipsoidForm(double width, double height)
            {
                m_Element.Add(new XElement("Ellipse", Number("width", width), Number("height", height)));
            }

            public IRectangularTubeCollection AddRectangle(int columns, int rows, double x, double y, double distanceX, double distanceY)
            {
                return Child(new XElement("Rectangle", new XAttribute("columns", columns), new XAttribute("rows", rows),
                    Number("x", x), Number("y", y), Number("dx", distanceX), Number("dy", distanceY)));
            }

            public void SetDistortion(Distortion distortion)
            {
                m_Element.SetAttributeValue("distortion", distortion);
            }

            public void AddEnumeration(EnumerationScheme scheme, int first, int firstNumber)
            {
                m_Element.Add(new XElement("Enumeration", new XAttribute("scheme", scheme), new XAttribute("first", first), new XAttribute("firstNumber", firstNumber)));
            }

            private Tray Child(XElement element)
            {
                m_Element.Add(element);
                return new Tray(element);
            }
        }
    }
}
