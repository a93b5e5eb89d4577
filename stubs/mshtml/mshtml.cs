// Stand-in for the mshtml COM interop library (the browser's HTML document object model), with
// only the members the panel reads; no registry serves the real one and there is no COM here.
namespace mshtml
{
    public interface HTMLDocument
    {
        string mimeType { get; }

        IHTMLElement documentElement { get; }
    }

    public interface IHTMLElement
    {
        IHTMLStyle style { get; }
    }

    public interface IHTMLStyle
    {
        string overflow { get; set; }
    }
}
