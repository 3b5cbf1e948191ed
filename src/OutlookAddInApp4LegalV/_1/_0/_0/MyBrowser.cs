namespace OutlookAddInApp4LegalV._1._0._0
{
    public class MyBrowser : System.Windows.Forms.WebBrowser
    {
    }
}
