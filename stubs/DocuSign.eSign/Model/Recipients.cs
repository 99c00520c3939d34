// Stand-in for the recipient models of DocuSign.eSign.Model (DocuSign eSign SDK): each recipient
// kind 009_DocuSign fills (by reflection: Email, Name, RecipientId, RoutingOrder).
using System.Collections.Generic;

namespace DocuSign.eSign.Model
{
    public class Recipients
    {
        public List<Signer> Signers { get; set; }
        public List<CarbonCopy> CarbonCopies { get; set; }
        public List<NotaryRecipient> Notaries { get; set; }
        public List<Agent> Agents { get; set; }
        public List<Editor> Editors { get; set; }
        public List<Witness> Witnesses { get; set; }
        public List<Intermediary> Intermediaries { get; set; }
        public List<CertifiedDelivery> CertifiedDeliveries { get; set; }
        public List<InPersonSigner> InPersonSigners { get; set; }
    }

    /// <summary>
    /// RecipientBase is this stub's own shared base. In the SDK each recipient class is declared on
    /// its own, with its own and larger set of members.
    /// </summary>
    public abstract class RecipientBase
    {
        public string Email { get; set; }
        public string Name { get; set; }
        public string RecipientId { get; set; }
        public string RoutingOrder { get; set; }
    }

    public class Signer : RecipientBase
    {
        public Tabs Tabs { get; set; }
    }

    public class CarbonCopy : RecipientBase { }
    public class NotaryRecipient : RecipientBase { }
    public class Agent : RecipientBase { }
    public class Editor : RecipientBase { }
    public class Witness : RecipientBase { }
    public class Intermediary : RecipientBase { }
    public class CertifiedDelivery : RecipientBase { }
    public class InPersonSigner : RecipientBase { }
}
