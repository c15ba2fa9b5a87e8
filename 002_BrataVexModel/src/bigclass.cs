/*
 * Pairs an integer id with a name as a plain settable record; unset, the id reads 0 and the name
 * null.
 */
namespace BrataVex.Model {
    public class bigclass {
        private int _bigclassid;
        private string _bigclassname;
        public int bigclassid {
            set { _bigclassid = value; }
            get { return _bigclassid; }
        }
        public string bigclassname {
            set { _bigclassname = value; }
            get { return _bigclassname; }
        }
    }
}
