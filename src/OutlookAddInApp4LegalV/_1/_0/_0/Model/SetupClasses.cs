namespace OutlookAddInApp4LegalV._1._0._0.Model.SetupClasses
{
    public class Success
    {
        public UserData data { get; set; }
        public string msg { get; set; }
    }

    public class UserData
    {
        public string key { get; set; }
        public string userId { get; set; }
        public ProfilePicture profilePicture { get; set; }
    }

    public class ProfilePicture
    {
        public string type { get; set; }
        public string content { get; set; }
    }

    public class CheckAPISuccess
    {
        public CheckAPIData data { get; set; }
    }

    public class CheckAPIData
    {
        public string username { get; set; }
        public string profileName { get; set; }
    }
}
