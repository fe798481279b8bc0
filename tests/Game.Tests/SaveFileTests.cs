/*
 * Writes mixed values to a save through SavW, then reads them back with SavR in the same order.
 */
using Xunit;

public class SaveFileTests
{
	[Fact]
	public void ValuesWrittenToASaveAreReadBackInOrder()
	{
		GameStart.Ensure();
		TAngulo ang = new TAngulo();
		ang.SetGrados(-90f);
		ISavRW w = new SavW("TEST.SAV");
		w.savType(-7);
		w.savType("abc");
		w.savType((string)null);
		w.savType(new TVector3(1.5f, -2f, 3f));
		w.savType(ang);
		w.savType(true);
		w.savType((short)-2);
		w.End();

		ISavRW r = new SavR("TEST.SAV");
		Assert.Equal(-7, r.savType(0));
		Assert.Equal("abc", r.savType(""));
		// The argument only picks the type to read, so the null string written earlier comes back
		// as null rather than "x".
		Assert.Null(r.savType("x"));
		TVector3 v = r.savType(new TVector3());
		Assert.Equal((1.5f, -2f, 3f), (v.x, v.y, v.z));
		Assert.Equal(ang.m_uiValor, r.savType(new TAngulo()).m_uiValor);
		Assert.True(r.savType(false));
		Assert.Equal((short)-2, r.savType((short)0));
		r.End();
	}
}
