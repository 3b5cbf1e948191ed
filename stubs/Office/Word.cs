// Stand-in for Word's object model (Microsoft.Office.Interop.Word): the mail editor behind Inspector.WordEditor.
namespace Microsoft.Office.Interop.Word
{
    public class Document
    {
        public Application Application { get; } = new Application();
        public Bookmarks Bookmarks { get; } = new Bookmarks();
    }

    public class Application
    {
        public Selection Selection { get; } = new Selection();
    }

    /// <summary>The text the user has selected in the mail; tests and the host set Text.</summary>
    public class Selection
    {
        public string Text { get; set; } = "";
    }

    public class Bookmarks
    {
        public bool Exists(string Name) => false;
    }
}
