namespace OutlookAddInApp4LegalV._1._0._0
{
    public class OTAInformationMessageBoxWebForm : OTAMessageBoxWebForm
    {
        public OTAInformationMessageBoxWebForm(string msg)
            : base(msg, MessageTypeEnum.info)
        {
        }
    }
}
