// Stand-in for SVG Importer's SVGPath (SVGImporter): the path type an SVG shape is made of.
namespace SVGImporter
{
    public struct SVGPath
    {
    }
}
