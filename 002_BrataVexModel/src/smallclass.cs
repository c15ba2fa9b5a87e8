/*
 * Holds a named entry with its own id plus a bigclassid of the same name and type as in bigclass;
 * nothing here checks that value exists.
 */
namespace BrataVex.Model {
    public class smallclass {
        private int _smallclassid;
        private int _bigclassid;
        private string _smallclassname;
        public int smallclassid {
            set { _smallclassid = value; }
            get { return _smallclassid; }
        }
        public int bigclassid {
            set { _bigclassid = value; }
            get { return _bigclassid; }
        }
        public string smallclassname {
            set { _smallclassname = value; }
            get { return _smallclassname; }
        }
    }
}
