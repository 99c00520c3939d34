// Stand-in for the tab models of DocuSign.eSign.Model (DocuSign eSign SDK): the tab kinds
// 009_DocuSign places on a signer, each with the placement and value members it sets.
using System.Collections.Generic;

namespace DocuSign.eSign.Model
{
    public class Tabs
    {
        public List<SignHere> SignHereTabs { get; set; }
        public List<InitialHere> InitialHereTabs { get; set; }
        public List<DateSigned> DateSignedTabs { get; set; }
        public List<Date> DateTabs { get; set; }
        public List<FullName> FullNameTabs { get; set; }
        public List<FirstName> FirstNameTabs { get; set; }
        public List<LastName> LastNameTabs { get; set; }
        public List<Title> TitleTabs { get; set; }
        public List<Company> CompanyTabs { get; set; }
        public List<Text> TextTabs { get; set; }
        public List<Checkbox> CheckboxTabs { get; set; }
        public List<RadioGroup> RadioGroupTabs { get; set; }
        public List<List> ListTabs { get; set; }
        public List<Email> EmailTabs { get; set; }
        public List<EmailAddress> EmailAddressTabs { get; set; }
        public List<Note> NoteTabs { get; set; }
        public List<Number> NumberTabs { get; set; }
        public List<Zip> ZipTabs { get; set; }
        public List<PhoneNumber> PhoneNumberTabs { get; set; }
        public List<Ssn> SsnTabs { get; set; }
        public List<EnvelopeId> EnvelopeIdTabs { get; set; }
        public List<Approve> ApproveTabs { get; set; }
        public List<Decline> DeclineTabs { get; set; }
        public List<View> ViewTabs { get; set; }
        public List<SignerAttachment> SignerAttachmentTabs { get; set; }
    }

    /// <summary>
    /// TabBase gives every tab kind here the same eleven string members. In the SDK each tab class
    /// is declared on its own, with its own and larger set of members, so a member found on one
    /// kind here need not exist on that kind there.
    /// </summary>
    public abstract class TabBase
    {
        public string TabLabel { get; set; }
        public string AnchorString { get; set; }
        public string AnchorXOffset { get; set; }
        public string AnchorYOffset { get; set; }
        public string AnchorUnits { get; set; }
        public string Width { get; set; }
        public string Height { get; set; }
        public string Required { get; set; }
        public string Locked { get; set; }
        public string Value { get; set; }
        public string Selected { get; set; }
    }

    public class SignHere : TabBase { }
    public class InitialHere : TabBase { }
    public class DateSigned : TabBase { }
    public class Date : TabBase { }
    public class FullName : TabBase { }
    public class FirstName : TabBase { }
    public class LastName : TabBase { }
    public class Title : TabBase { }
    public class Company : TabBase { }
    public class Text : TabBase { }
    public class Checkbox : TabBase { }
    public class Radio : TabBase { }
    public class Email : TabBase { }
    public class EmailAddress : TabBase { }
    public class Note : TabBase { }
    public class Number : TabBase { }
    public class Zip : TabBase { }
    public class PhoneNumber : TabBase { }
    public class Ssn : TabBase { }
    public class EnvelopeId : TabBase { }
    public class Approve : TabBase { }
    public class Decline : TabBase { }
    public class View : TabBase { }
    public class SignerAttachment : TabBase { }

    public class RadioGroup
    {
        public string GroupName { get; set; }
        public List<Radio> Radios { get; set; }
    }

    public class List : TabBase
    {
        public List<ListItem> ListItems { get; set; }
    }

    public class ListItem
    {
        public string Text { get; set; }
        public string Value { get; set; }
        public string Selected { get; set; }
    }
}
