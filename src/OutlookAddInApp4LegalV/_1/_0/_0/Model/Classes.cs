using System.Collections.Generic;

namespace App4legal.Model.Classes
{
    /// <summary>
    /// The id is held as a string, so numeric ids arrive and are kept as text.
    /// </summary>
    public class IdName
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    /// <summary>
    /// One external attachment. The whole list is saved into the upload directory next to each mail
    /// before its note is posted.
    /// </summary>
    public class VA
    {
        public string val { get; set; }
        public string attach { get; set; }
    }

    public class ContactData
    {
        public string FatherName { get; set; }
        public string FullName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Birthday { get; set; }
        public string MobileTelephoneNumber { get; set; }
        public string BusinessTelephoneNumber { get; set; }
        public string Email1Address { get; set; }
        public string WebPage { get; set; }
        public string JobTitle { get; set; }
        public string street { get; set; }
        public string city { get; set; }
        public string zip { get; set; }
        public string notes { get; set; }
        public string country { get; set; }
        public string fax { get; set; }
        public string state { get; set; }
    }

    /// <summary>
    /// The error is typed as object, so it can hold a string, an object, an array or null. A caller
    /// must check the runtime type before using it.
    /// </summary>
    public class errorsSave
    {
        public object error { get; set; }
    }

    /// <summary>
    /// Same shape as errorsSave.
    /// </summary>
    public class errorSave
    {
        public object error { get; set; }
    }

    public class addedCase
    {
        public AddedCaseData data { get; set; }
    }

    public class AddedCaseData
    {
        public string case_id { get; set; }
    }

    public class addedIP
    {
        public AddedIPData data { get; set; }
    }

    public class AddedIPData
    {
        public string id { get; set; }
    }

    public class getProviderGroups
    {
        public List<ProviderGroupUser> data { get; set; }
    }

    public class ProviderGroupUser
    {
        /// <summary>
        /// Unlike the other ids, this one is an object, so it may hold a number or a string.
        /// Convert it with ToString instead of casting it.
        /// </summary>
        public object id { get; set; }
        public string firstName { get; set; }
        public string lastName { get; set; }
    }

    public class SUCCESS
    {
        public ContactSuccessData data { get; set; }
        public Dictionary<string, string> categories { get; set; }
    }

    public class ContactSuccessData
    {
        public FormData formData { get; set; }
        public string contact_id { get; set; }
        public bool flag_to_change_category { get; set; }
        public List<MoneyAccount> money_accounts { get; set; }
    }

    public class FormData
    {
        public Dictionary<string, string> countries { get; set; }
        public Dictionary<string, string> categories { get; set; }
    }

    public class MoneyAccount
    {
        public string organization_id { get; set; }
        public string organization_name { get; set; }
        public string currency_id { get; set; }
        public string currency { get; set; }
        public string model_id { get; set; }
        public string account_name { get; set; }
        /// <summary>
        /// The editable field is text, not a bool, so test its string value.
        /// </summary>
        public string editable { get; set; }
    }

    /// <summary>
    /// Nothing here forces exactly one of error or success to be set, so check both for null.
    /// </summary>
    public class IPdata
    {
        public string error { get; set; }
        public IPSuccess success { get; set; }
    }

    public class IPSuccess
    {
        public IPLists data { get; set; }
    }

    public class IPLists
    {
        public List<IdName> IPR { get; set; }
        public List<IdName> ip_classes { get; set; }
        public List<IdName> ip_subcategories { get; set; }
        public List<IdName> ip_statuses { get; set; }
        public List<IdName> Provider_Groups { get; set; }
        public List<IdName> ip_names { get; set; }
        public DefaultValues default_values { get; set; }
        public ClientTypes clientTypes { get; set; }
        public Dictionary<string, string> countries { get; set; }
    }

    public class DefaultValues
    {
        public string provider_group_id { get; set; }
    }

    public class ClientTypes
    {
        public string company { get; set; }
        public string contact { get; set; }
    }

    public class CompanySuccess
    {
        public CompanyLists data { get; set; }
    }

    public class CompanyLists
    {
        public Dictionary<string, string> Company_Legal_Types { get; set; }
        public Dictionary<string, string> Companies { get; set; }
        public Dictionary<string, string> Countries { get; set; }
        public Dictionary<string, string> Currencies { get; set; }
        public Dictionary<string, string> company_categories { get; set; }
        public Dictionary<string, string> company_sub_categories { get; set; }
    }

    public class CompanyResponseSuccess
    {
        public CompanyResponseData data { get; set; }
        public Dictionary<string, string> categories { get; set; }
    }

    public class CompanyResponseData
    {
        public string company_id { get; set; }
        public List<MoneyAccount> money_accounts { get; set; }
        public bool flag_to_change_category { get; set; }
    }

    public class Cases
    {
        public List<CaseItem> data { get; set; }
    }

    public class CaseItem
    {
        public string id { get; set; }
        public string subject { get; set; }
        public string url { get; set; }
        public string name { get; set; }
        public string type { get; set; }
    }

    /// <summary>
    /// The class has no members.
    /// </summary>
    public class jdataCase
    {
    }

    /// <summary>
    /// Holds "&lt;subject&gt;: OK" for a posted mail, or "&lt;subject&gt;: &lt;error&gt;" for a
    /// failed one, as built by addMailItemSelected.
    /// </summary>
    public class requestResponseObj
    {
        public string message { get; set; }
    }
}
