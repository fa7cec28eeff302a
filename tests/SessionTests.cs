// The session's jobs (S1 to S8), played as the program joins them: this process is the master, another player joins.
using System.Linq;
using UnityEngine;
using Xunit;

public class SessionTests
{
    [Fact]
    public void S1_PlayersTakeSeatsAndSeeTheOverview()
    {
        string room = Rig.Create("Ann", 20);
        using (Player bob = Player.Join(room))
        {
            Rig.Until(() => Rig.State.playerList.Any(p => p.name == "Bob"));
            Rig.Until(() => Rig.Screen().Contains("displayName: Bob"));
            Assert.Contains("displayName: Ann", Rig.Screen());
            Assert.Equal("1", Rig.TextOf("holeText"));
            Assert.Equal("4", Rig.TextOf("parText"));
            Assert.Equal("425", Rig.TextOf("yardageText"));
            Assert.Equal("$20", Rig.TextOf("anteText"));
            Assert.Equal("Tee", Rig.TextOf("shotText"));
            Assert.Equal("No Limit", Rig.TextOf("matchText"));
            Assert.Equal("20 / " + Rig.Balance.ToString("N0"), Rig.TextOf("bet"));
            bob.Do("screen");
            bob.Expect("displayName: Ann");
        }
    }
}
