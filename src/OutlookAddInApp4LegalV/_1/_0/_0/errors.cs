namespace OutlookAddInApp4LegalV._1._0._0
{
    public class errors
    {
        public string error { get; set; }
    }
}
