namespace BrataVex.Model {
    /// <summary>
    /// Admin account; the password is kept as given and compared by the caller.
    /// </summary>
    public class admin {
        private int _userid;
        private string _username;
        private string _password;
        private string _usertype;
        public int userid {
            set { _userid = value; }
            get { return _userid; }
        }
        public string username {
            set { _username = value; }
            get { return _username; }
        }
        public string password {
            set { _password = value; }
            get { return _password; }
        }
        public string usertype {
            set { _usertype = value; }
            get { return _usertype; }
        }
    }
}
