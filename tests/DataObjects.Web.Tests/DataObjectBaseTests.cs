/*
 * Round-trips DataObjectBase subclasses through JSON and XML. It also checks the shallow copy,
 * which keeps plain values and drops collection members.
 */
using DataObjects;
using DataObjects.Web;

public class DataObjectBaseTests
{
    static Team MakeTeam() => new Team
    {
        idTeam = 7, TeamName = "North", Colour = "#FF0000",
        Members = new List<TeamMember> { new TeamMember { fidUser = 3, fidTeam = 7, UserSurname = "Ndlovu", IsLeader = true } }
    };

    [Fact]
    public void JsonRoundTripKeepsMembersAndIgnoresUnknownOnes()
    {
        var json = MakeTeam().ToJson();
        // The replace puts an unknown member in front of idTeam, which relies on ToJson writing
        // idTeam first with nothing between it and the brace.
        var back = DataObjectBase.FromJson<Team>(json.Replace("{\"idTeam\"", "{\"NotAMember\":1,\"idTeam\""));
        Assert.Equal(7, back.idTeam);
        Assert.Equal("North", back.TeamName);
        Assert.Equal("Ndlovu", Assert.Single(back.Members).UserSurname);
        Assert.True(back.Members[0].IsLeader);
    }

    [Fact]
    public void XmlRoundTripWritesTheRuntimeTypeWithFields()
    {
        // The variable is typed as the base class, so the "<Target" check shows that ToXml writes
        // the runtime type. fidUser is left unset and must come back null.
        DataObjectBase target = new Target { idTargetUser = 4, fidTeam = 2, Gold = 1500.5, AtDate = new DateTime(2026, 3, 1) };
        var xml = target.ToXml();
        Assert.Contains("<Target", xml);
        var back = DataObjectBase.FromXml<Target>(xml);
        Assert.Equal(4, back.idTargetUser);
        Assert.Equal(2, back.fidTeam);
        Assert.Null(back.fidUser);
        Assert.Equal(1500.5, back.Gold);
        Assert.Equal(new DateTime(2026, 3, 1), back.AtDate);
    }

    [Fact]
    public void ShallowCopyCopiesValuesButSkipsEnumerables()
    {
        var team = MakeTeam();
        team.Image = new byte[] { 1, 2 };
        var copy = team.MakeShallowCopy();
        Assert.Equal("North", copy.TeamName);
        Assert.Equal(7, copy.idTeam);
        Assert.Null(copy.Members);
        Assert.Null(copy.Image);

        var json = team.ShallowCopyToJson();
        // The exact string also fixes the property order. Members and Image are both left out,
        // because a byte array counts as an enumerable too.
        Assert.Equal("{\"idTeam\":7,\"TeamName\":\"North\",\"Colour\":\"#FF0000\"}", json);
    }
}
