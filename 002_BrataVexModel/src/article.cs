/*
 * Holds one article's data as plain get/set properties over private fields, with no checks, so any
 * value, including null strings or negative numbers, is stored and returned as given. Its
 * bigclassid and smallclassid share names and int type with the ids in bigclass and smallclass,
 * but nothing here checks that they match an existing record.
 */
namespace BrataVex.Model {
    public class article {
        private int _id;
        private string _keyword;
        private string _title;
        private string _content;
        private int _bigclassid;
        private int _smallclassid;
        private string _origin;
        private string _author;
        /// <summary>
        /// Kept as a string, so no date format is parsed or checked; whatever text is set comes
        /// back unchanged.
        /// </summary>
        private string _addtime;
        private int _hits;
        public int id {
            set { _id = value; }
            get { return _id; }
        }
        public string keyword {
            set { _keyword = value; }
            get { return _keyword; }
        }
        public string title {
            set { _title = value; }
            get { return _title; }
        }
        public string content {
            set { _content = value; }
            get { return _content; }
        }
        public int bigclassid {
            set { _bigclassid = value; }
            get { return _bigclassid; }
        }
        public int smallclassid {
            set { _smallclassid = value; }
            get { return _smallclassid; }
        }
        public string origin {
            set { _origin = value; }
            get { return _origin; }
        }
        public string author {
            set { _author = value; }
            get { return _author; }
        }
        public string addtime {
            set { _addtime = value; }
            get { return _addtime; }
        }
        public int hits {
            set { _hits = value; }
            get { return _hits; }
        }
    }
}
