using System;
using System.Drawing;
using Grasshopper;
using Grasshopper.Kernel;

namespace tOpos
{
    /// <summary>
    /// tOpos Info class
    /// </summary>
    public class tOposInfo : GH_AssemblyInfo
    {
        public override string Name
        {
            get
            {
                return "tOpos";
            }
        }
        public override Bitmap Icon
        {
            get
            {
                //Return a 24x24 pixel bitmap to represent this GHA library.
                return null;
            }
        }
        public override string Description
        {
            get
            {
                //Return a short string describing the purpose of this GHA library.
                return "Best Topology optimisation plug-in for Grasshopper :D";
            }
        }
        /// <summary>
        /// This id identifies the library to Grasshopper and must stay fixed, or saved files will
        /// no longer match it.
        /// </summary>
        public override Guid Id
        {
            get
            {
                return new Guid("1e34613d-3b32-44c5-a91f-a4ad625cf15d");
            }
        }

        public override string AuthorName
        {
            get
            {
                //Return a string identifying you or your company.
                return "Alex Example. Example Institute";
            }
        }
        public override string AuthorContact
        {
            get
            {
                //Return a string representing your preferred contact details.
                return "author@mail.example";
            }
        }
    }
}
