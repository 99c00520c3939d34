/*
 * Carries the criteria for one check of help-desk incidents: a minimum escalation level, a
 * specific incident number, a from/to window, an updated-since time, a status and a count-only
 * flag. It also holds a slot for the retrieved incidents and a notification. The constructor fills
 * every criterion at once, while CountIncidents and Notification keep their defaults until set
 * through their properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quoter.HelpDesk;

internal class BackgroundCheckForNewIncidents
{
    private int m_iMinEscalationLevel = 0; // Minimum to return
    private int m_iSpecificIncident = 0;

    private DateTime m_dtFrom = DateTime.MinValue, m_dtTo = DateTime.MaxValue, m_dtUpdated = DateTime.MinValue;
    private int m_iCountIncidents = 0;
    private HelpDeskIncidentStatus m_Status = default;
    private bool m_bJustCount = false;

    private List<HelpDeskIncident> m_RetrievedIncidents = default;
    private readonly object m_IncidentsLock = new object();
    private NotificationMessage m_notification = default;
    public int MinEscalationLevel { get { return m_iMinEscalationLevel; } set { m_iMinEscalationLevel = value; } }
    public int SpecificIncident { get { return m_iSpecificIncident; } set { m_iSpecificIncident = value; } }
    public DateTime From { get { return m_dtFrom; } set { m_dtFrom = value; } }
    public DateTime To { get { return m_dtTo; } set { m_dtTo = value; } }
    public DateTime Updated { get { return m_dtUpdated; } set { m_dtUpdated = value; } }
    public int CountIncidents { get { return m_iCountIncidents; } set { m_iCountIncidents = value; } }
    public HelpDeskIncidentStatus Status { get { return m_Status; } set { m_Status = value; } }
    public bool JustCount { get { return m_bJustCount; } set { m_bJustCount = value; } }
    public NotificationMessage Notification { get { return m_notification; } set { m_notification = value; } }
    internal List<HelpDeskIncident> Incidents
    {
        get
        {
            // The lock covers only the read of the list reference. The caller gets the same list
            // instance, so enumerating it afterwards happens outside the lock.
            lock (m_IncidentsLock)
            {
                return m_RetrievedIncidents;
            }
        }
    }
    /// <summary>
    /// Stores the arguments as given, with no range or order checks, so a from later than to is
    /// kept unchanged.
    /// </summary>
    internal BackgroundCheckForNewIncidents (int min_escalation, int specific_incident, DateTime from, DateTime to, DateTime updated, HelpDeskIncidentStatus status, bool just_count)
	{
		m_dtFrom = from;
        m_dtTo = to;
        m_iMinEscalationLevel = min_escalation;
        m_iSpecificIncident = specific_incident;
        m_bJustCount = just_count;
        m_dtUpdated = updated;
        m_Status = status;
    }
}
