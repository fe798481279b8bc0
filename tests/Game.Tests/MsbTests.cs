/*
 * Parses MSB text through the global MSB manager, which GameStart.Ensure sets up, and reads back
 * keyed values, list entries and a missing key's default.
 */
using Xunit;

public class MsbTests
{
	static CMsb Parse(string text)
	{
		GameStart.Ensure();
		CInfoCMsb info = Globals.g_pGestorCMsb.LoadMsbDesdeCadena(new ByteBuffer(text));
		Assert.NotNull(info);
		return info.GetMsb();
	}

	[Fact]
	public void TaggedValuesAndListsAreRead()
	{
		CMsb msb = Parse("[ .VIDA 25 .NOMBRE \"Tipo\" # comment\n .ESC 1.5 .L ( 1 2 3 ) ]");
		Assert.Equal(25, msb.FindKeyedInt("VIDA"));
		Assert.Equal("Tipo", msb.FindKeyedStr("NOMBRE"));
		Assert.Equal(1.5f, msb.FindKeyedFloat("ESC"));
		Assert.Equal(3, msb.FindKey("L").GetNumIndexed());
		// GetByIndex counts from zero, so index 1 of ( 1 2 3 ) is 2.
		Assert.Equal(2, msb.FindKey("L").GetByIndex(1).GetInt());
	}

	[Fact]
	public void AMissingKeyGivesTheDefault()
	{
		CMsb msb = Parse("[ .A 1 ]");
		Assert.Null(msb.FindKey("B"));
		Assert.Equal(7, msb.FindKeyedInt("B", 7));
	}
}
