/*
 * Holds one user's permission flags as bool properties and lets WPF elements declare, through the
 * RequiredSecurity attached property, which flags they need. Each such element's Visibility is set
 * to Visible or Collapsed by testing that expression against a SecurityObject. Elements with a
 * requirement are kept in a weak table, kept current by their Loaded and Unloaded events, so
 * UpdateSecurity(secObj) can re-evaluate every tracked element when the current security changes.
 * Flag names are resolved by reflection, on this object or, for "Team." names, on
 * TeamSecuritySettings. The object can also round-trip through XML with XmlSerializer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows;
using SytaBex.ClientAPI;
using Quoter.Controls;
using Quoter.Extensions;

namespace Quoter.Security
{
  [Serializable]
  public class SecurityObject : ViewModel
  {
    #region Dependency Properties

    /// <summary>
    /// Registered as an attached property with a null default so any element can carry a
    /// requirement string; every change is routed to OnRequiredSecurityChanged.
    /// </summary>
    public static readonly System.Windows.DependencyProperty RequiredSecurityProperty = DependencyProperty.RegisterAttached("RequiredSecurity", typeof(string), typeof(SecurityObject), new UIPropertyMetadata(null
      , OnRequiredSecurityChanged));
    /// <summary>
    /// Weak keys let collected elements drop out without explicit removal; the value keeps the
    /// requirement string so the bulk update does not read the attached property again.
    /// </summary>
    private static readonly ConditionalWeakTable<UIElement, SecurityRequirement> SecurityAttachedElements = new ConditionalWeakTable<UIElement, SecurityRequirement>();

    private sealed class SecurityRequirement
    {
      internal SecurityRequirement(string value)
      {
        this.Value = value;
      }

      internal string Value { get; }
    }
    
    public static string GetRequiredSecurity(DependencyObject obj)
    {
      return (string)obj.GetValue(RequiredSecurityProperty);
    }

    public static void SetRequiredSecurity(DependencyObject obj, string value)
    {
      obj.SetValue(RequiredSecurityProperty, value);
    }
    
    /// <summary>
    /// A null or blank new value only detaches the element and leaves its current Visibility as it
    /// is.
    /// </summary>
    private static void OnRequiredSecurityChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
      
      if (obj.InDesignMode()) return;
      if (args.NewValue == args.OldValue) return;

      if (obj is UIElement element)
      {
        // detach from old element
        SecurityAttachedElements.Remove(element);

        // Unsubscribing before the possible resubscribe below keeps a single Loaded and Unloaded
        // handler per element however often the value changes.
        if (element is FrameworkElement oldElement)
        {
          oldElement.Loaded -= OnSecurityElementLoaded;
          oldElement.Unloaded -= OnSecurityElementUnloaded;
        }

        // The earlier Remove matters because ConditionalWeakTable.Add throws if the element is
        // already a key.
        if (args.NewValue is string v && !string.IsNullOrWhiteSpace(v))
        {
          // attach new element
          SecurityAttachedElements.Add(element, new SecurityRequirement(v));

          // subscribe to Loaded and Unloaded if framework element so if elment not null we can recalculate
          if (element is FrameworkElement fwe)
          {
            fwe.Loaded += OnSecurityElementLoaded;
            fwe.Unloaded += OnSecurityElementUnloaded;
          }

          // update visiibilty for element
          UpdateSecurity(Global.CurrentSecurity, element, v);
        }
      }
    }

    /// <summary>
    /// Unloaded drops the element from the table, so on each Loaded it is re-added and its
    /// visibility recomputed from Global.CurrentSecurity, which may have changed while it was
    /// unloaded.
    /// </summary>
    private static void OnSecurityElementLoaded(object sender, RoutedEventArgs e)
    {
      if (sender is UIElement element)
      {
        string v = SecurityObject.GetRequiredSecurity(element);

        // detach from old element
        SecurityAttachedElements.Remove(element);

        if (!string.IsNullOrWhiteSpace(v))
        {
          // attach new element
          SecurityAttachedElements.Add(element, new SecurityRequirement(v));
          UpdateSecurity(Global.CurrentSecurity, element, v);
        }
      }
    }

    private static void OnSecurityElementUnloaded(object sender, RoutedEventArgs e)
    {
      if (sender is UIElement element)
        SecurityAttachedElements.Remove(element);
    }

    /// <summary>
    /// Evaluates secRequired in two passes and defaults to Collapsed, including when secObj is
    /// null. The first pass splits on '|' and shows the element if any term's flag is true; the
    /// second, tried only if the first failed, splits on '+' and needs every term true. A term
    /// "Team.X" reads X from TeamSecuritySettings; any other term uses the text before its first
    /// dot as a property name.
    /// </summary>
    internal static void UpdateSecurity(SecurityObject secObj, UIElement control, string secRequired)
    {
      if(control.InDesignMode()) return;
      Visibility vis = control.Visibility;
      vis = Visibility.Collapsed;
      if (secObj != null)
        {
          // For "ManageUsers|ViewReports", a user with only ViewReports is shown by this pass; for
          // "ManageUsers+ViewReports" the whole string is one term naming no property, so this
          // pass fails and the '+' pass decides.
          var ndx = secRequired.Split('|', System.StringSplitOptions.RemoveEmptyEntries);
          foreach (var n in ndx)
          {
            var split = n.Split('.', StringSplitOptions.RemoveEmptyEntries);
            // The prefix is compared untrimmed and case-sensitively, so a term must begin exactly
            // with "Team".
            if (split.Length == 2 && split.First() == "Team")
            {
              if (TeamSecurityEnabled(secObj, split[1])) vis = Visibility.Visible;
            }
            else
            {
              if (SecurityEnabled(secObj, split[0])) vis = Visibility.Visible;
            }
          }

          // Only reached when no '|' term matched; a lone name without '+' is checked again here
          // with the same result.
          if (vis != Visibility.Visible)
          {
            bool bAllRequired = true;
            bool bResult = false;
            var adx = secRequired.Split('+', System.StringSplitOptions.RemoveEmptyEntries);
            foreach (var a in adx)
            {
              var split = a.Split('.', StringSplitOptions.RemoveEmptyEntries);
              if (split.Length == 2 && split.First() == "Team")
              {
                if (TeamSecurityEnabled(secObj, split[1])) bResult = true;
                else bAllRequired = false;
              }
              else
              {
                if (SecurityEnabled(secObj, split[0])) bResult = true;
                else bAllRequired = false;
              }
              
            }

            // bResult guards the case where splitting leaves no terms, so a string such as "+"
            // stays collapsed.
            if (bResult && bAllRequired) vis = Visibility.Visible;
          }
        }
       

     
      control.Visibility = vis;
    }

    /// <summary>
    /// Looks up a public property with the trimmed name on the runtime type, case-sensitively, and
    /// converts its value with SafeToBool; an unknown name or a null secObj yields false.
    /// </summary>
    internal static bool SecurityEnabled(SecurityObject secObj, string securityProperty)
    {
      securityProperty = securityProperty.Trim();
      var pi = secObj?.GetType().GetProperty(securityProperty);


      if (pi != null)
      {

        bool bResult = pi.GetValue(secObj, null).SafeToBool();
        return bResult;
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Same lookup as SecurityEnabled but against TeamSecuritySettings; secObj itself must not be
    /// null, which UpdateSecurity ensures, while null settings make every team term false.
    /// </summary>
    internal static bool TeamSecurityEnabled(SecurityObject secObj, string securityProperty)
    {
      var obj = secObj.TeamSecuritySettings;
      if(obj == null) return false;
      securityProperty = securityProperty.Trim();
      var pi = obj.GetType().GetProperty(securityProperty);

      if (pi != null)
      {

        bool bResult = pi.GetValue(obj, null).SafeToBool();
        return bResult;
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Re-evaluates each element currently in the table; unloaded elements are not in it and get
    /// updated on their next Loaded instead.
    /// </summary>
    internal static void UpdateSecurity(SecurityObject secObj)
    {
      foreach (var kvp in SecurityAttachedElements)
      {
        UIElement key = kvp.Key;
        string v = kvp.Value.Value;
        UpdateSecurity(secObj, key, v);
      }
    }
    #endregion

    #region Constructors / Destructors / Initializers
    internal SecurityObject()
		{
		}

    internal SecurityObject(int userId)
    {
      UserID = userId;
    }

    /// <summary>
    /// admin turns on twelve flags; the rest keep their field defaults, so an admin built here
    /// still has, for example, QuoteForOthers false.
    /// </summary>
    internal SecurityObject(int userId, bool admin) : this(userId)
    {
      if (admin)
      {
        ManageUsers = true;
        ManageOrgChart = true;
        ViewReports = true;
        EditProducts = true;
        ManageTargets = true;
        PackageEditor = true;
        CreateQuotes = true;
        ViewAllQuotes = true;
        ReassignQuotes = true;
        DevelopmentInterface = true;
        ManageClients = true;
        ManageIntegrations = true;
      }
    }


    #endregion

    #region Internal type methods

    /// <summary>
    /// XmlSerializer sets only the elements present in the XML, so flags missing from it keep their
    /// field initializers, such as CreateQuotes and ViewReports starting true.
    /// </summary>
    internal static SecurityObject FromXml(string xml)
    {
      var ser = new System.Xml.Serialization.XmlSerializer(typeof(SecurityObject));
      using (System.IO.StringReader xmlInput = new System.IO.StringReader(xml))
      {
        return (SecurityObject)ser.Deserialize(xmlInput);
      }
    }

    /// <summary>
    /// Serialization reads properties through their getters, so PremiumAccess is written as its
    /// effective value, false whenever the current session lacks premium.
    /// </summary>
    internal string ToXml()
    {
      System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(this.GetType());
      using (System.IO.StringWriter xmlOutput = new System.IO.StringWriter())
      {
        ser.Serialize(xmlOutput, this);
        return xmlOutput.ToString();
      }
    }
    #endregion
    #region Properties
		#region m_UserID property
    
    private int m_UserID;
    public int UserID
		{
      get => this.m_UserID;
      set => this.SetValueIfChanged<int>(ref this.m_UserID, value, nameof(UserID));
		}
		#endregion

		#region m_ManageUsers property
    
    private bool m_ManageUsers;
    public bool ManageUsers
		{
      get => this.m_ManageUsers;
      set => this.SetValueIfChanged<bool>(ref this.m_ManageUsers, value, nameof(ManageUsers));
		}
		#endregion

		#region m_ManageClients property
    
    private bool m_ManageClients;
    public bool ManageClients
		{
      get => this.m_ManageClients;
      set => this.SetValueIfChanged<bool>(ref this.m_ManageClients, value, nameof(ManageClients));
		}
		#endregion

		#region m_ManageOrgChart property
    
    private bool m_ManageOrgChart;
    public bool ManageOrgChart
		{
      get => this.m_ManageOrgChart;
      set => this.SetValueIfChanged<bool>(ref this.m_ManageOrgChart, value, nameof(ManageOrgChart));
		}
		#endregion

		#region m_ViewReports property
    
    private bool m_ViewReports = true; //Allow all by default to allow switchover from annual as all get turned off
    public bool ViewReports
		{
      get => this.m_ViewReports;
      set => this.SetValueIfChanged<bool>(ref this.m_ViewReports, value, nameof(ViewReports));
		}

    #endregion

    #region m_EditProducts property

    private bool m_EditProducts;
    public bool EditProducts
		{
      get => this.m_EditProducts;
      set => this.SetValueIfChanged<bool>(ref this.m_EditProducts, value, nameof(EditProducts));
		}
		#endregion

		#region m_QuoteForOthers property
    
    private bool m_QuoteForOthers;
    public bool QuoteForOthers
		{
      get => this.m_QuoteForOthers;
      set => this.SetValueIfChanged<bool>(ref this.m_QuoteForOthers, value, nameof(QuoteForOthers));
		}
		#endregion

		#region m_ManageTargets property
    
    private bool m_ManageTargets;
    public bool ManageTargets
		{
      get => this.m_ManageTargets;
      set => this.SetValueIfChanged<bool>(ref this.m_ManageTargets, value, nameof(ManageTargets));
		}
		#endregion

		#region m_OverridePrices property
    
    private bool m_OverridePrices;
    public bool OverridePrices
		{
      get => this.m_OverridePrices;
      set => this.SetValueIfChanged<bool>(ref this.m_OverridePrices, value, nameof(OverridePrices));
		}
		#endregion

		#region AddCustomProducts
    
    /// <summary>
    /// Defaults to true, like CreateQuotes below, so a new or deserialized object lacking this
    /// value allows it.
    /// </summary>
    private bool m_AddCustomProducts = true;
    public bool AddCustomProducts
    {
      get => this.m_AddCustomProducts;
      set => this.SetValueIfChanged<bool>(ref this.m_AddCustomProducts, value, nameof(AddCustomProducts));
    }
    #endregion

    #region m_DevelopmentInterface property  
	 
    private bool m_DevelopmentInterface;
    public bool DevelopmentInterface
    {
      get => this.m_DevelopmentInterface;
      set => this.SetValueIfChanged<bool>(ref this.m_DevelopmentInterface, value, nameof(DevelopmentInterface));
    }
    #endregion

    #region m_PackageEditor property
    
    private bool m_PackageEditor;
    public bool PackageEditor
    {
      get => this.m_PackageEditor;
      set => this.SetValueIfChanged<bool>(ref this.m_PackageEditor, value, nameof(PackageEditor));
    }
    #endregion

    #region CreateQuotes
    
    private bool m_CreateQuotes = true;
    public bool CreateQuotes
    {
      get => this.m_CreateQuotes;
      set => this.SetValueIfChanged<bool>(ref this.m_CreateQuotes, value, nameof(CreateQuotes));
    }
    #endregion

    #region m_ViewAllQuotes property
    
    private bool m_ViewAllQuotes;
    public bool ViewAllQuotes
    {
      get => this.m_ViewAllQuotes;
      set => this.SetValueIfChanged<bool>(ref this.m_ViewAllQuotes, value, nameof(ViewAllQuotes));
    }
    #endregion

    #region m_LineDiscounts property
    
    private bool m_LineDiscounts;
    public bool LineDiscounts
    {
      get => this.m_LineDiscounts;
      set => this.SetValueIfChanged<bool>(ref this.m_LineDiscounts, value, nameof(LineDiscounts));
    }
    #endregion

    #region m_QuoteOnHoldCustomers property
    
    private bool m_QuoteOnHoldCustomers;
    public bool QuoteOnHoldCustomers
    {
      get => this.m_QuoteOnHoldCustomers;
      set => this.SetValueIfChanged<bool>(ref this.m_QuoteOnHoldCustomers, value, nameof(QuoteOnHoldCustomers));
    }
    #endregion
    #region m_ManageLeads property

    private bool m_ManageLeads;
    public bool ManageLeads
    {
      get => this.m_ManageLeads;
      set => this.SetValueIfChanged<bool>(ref this.m_ManageLeads, value, nameof(ManageLeads));
    }
    #endregion

    #region ReassignQuotes

    private bool m_ReassignQuotes;
    public bool ReassignQuotes
    {
      get => this.m_ReassignQuotes;
      set => this.SetValueIfChanged<bool>(ref this.m_ReassignQuotes, value, nameof(ReassignQuotes));
    }
    #endregion


    #region m_PremiumAccess property
    
    private bool m_PremiumAccess;
    public bool PremiumAccess
    {
      // The stored flag counts only while the API client's session exists and reports
      // PremiumEnabled; a missing session reads as false.
      get => this.m_PremiumAccess && Global.APIClient.Session?.PremiumEnabled == true;
      set => this.SetValueIfChanged<bool>(ref this.m_PremiumAccess, value, nameof(PremiumAccess));
    }

    #endregion


    #region ManageIntegrations
    
    private bool m_ManageIntegrations;

    public bool ManageIntegrations
    {
      get => this.m_ManageIntegrations;
      set => this.SetValueIfChanged<bool>(ref this.m_ManageIntegrations, value, nameof(ManageIntegrations));
    }

    #endregion

    #region OverrideCustomFields

    private bool m_OverrideCustomFields;

    public bool OverrideCustomFields
    {
      get => this.m_OverrideCustomFields;
      set => this.SetValueIfChanged<bool>(ref this.m_OverrideCustomFields, value, nameof(OverrideCustomFields));
    }
    #endregion

    #region OverridePaymentOptions
    
    private bool m_OverridePaymentOptions;
    public bool OverridePaymentOptions
    {
      get => this.m_OverridePaymentOptions;
      set => this.SetValueIfChanged<bool>(ref this.m_OverridePaymentOptions, value, nameof(OverridePaymentOptions));
    }
    #endregion




    #region Assistant
    
    private bool m_Assistant;
    public bool Assistant
    {
      get => this.m_Assistant;
      set => this.SetValue<bool>(ref this.m_Assistant, value, nameof(Assistant));
    }
    #endregion

    #region OverrideMargin


    private bool m_OverrideMargin;
    public bool OverrideMargin
    {
      get => this.m_OverrideMargin;
      set => this.SetValueIfChanged<bool>(ref this.m_OverrideMargin, value, nameof(OverrideMargin));
    }

    #endregion
    #region DeleteMemos

    private bool m_DeleteMemos;
    public bool DeleteMemos
    {
      get => this.m_DeleteMemos;
      set => this.SetValueIfChanged<bool>(ref this.m_DeleteMemos, value, nameof(DeleteMemos));
    }

    #endregion

    #region fidUser property
    
    /// <summary>
    /// Plain auto-properties; unlike the flags above, they go through no change-notification helper
    /// when set.
    /// </summary>
    public int fidUser { get; set; }
    #endregion

    #region Email property
    
    public string Email { get; set; }
		#endregion


    /// <summary>
    /// Source for "Team." requirement terms; TeamSecurityEnabled matches their names against this
    /// object's properties by reflection.
    /// </summary>
    public DataObjects.Web.TeamSecurity TeamSecuritySettings { get; set; }

		#endregion


	}
}
