// Stand-in for the Rhino host (RhinoCommon): the open document with its named strings and views, and the command line.
using System;
using Rhino.DocObjects.Tables;

namespace Rhino
{
    public class RhinoDoc
    {
        static RhinoDoc s_activeDoc;

        RhinoDoc()
        {
            Strings = new StringTable();
            Views = new ViewTable();
        }

        /// <summary>The document open in Rhino; the stand-in opens an empty one when first asked.</summary>
        public static RhinoDoc ActiveDoc => s_activeDoc ?? (s_activeDoc = new RhinoDoc());

        public StringTable Strings { get; }
        public ViewTable Views { get; }

        public static event EventHandler<DocumentEventArgs> CloseDocument;
    }

    public class DocumentEventArgs : EventArgs { }

    public static class RhinoApp
    {
        /// <summary>Writes a line on the command line, here the console.</summary>
        public static void WriteLine(string message) => Console.WriteLine(message);
    }
}
