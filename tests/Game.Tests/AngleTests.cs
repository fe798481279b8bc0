/*
 * Checks TAngulo with angles set in degrees: negatives wrap into the unsigned value yet read back
 * signed, distances go the short way across zero, and a range whose first end is larger runs
 * through zero.
 */
using Xunit;

public class AngleTests
{
	static TAngulo Deg(float d)
	{
		TAngulo a = new TAngulo();
		a.SetGrados(d);
		return a;
	}

	[Fact]
	public void NegativeDegreesWrapAndReadBackSigned()
	{
		Assert.InRange(Deg(-90f).m_uiValor, TAngulo.sc_ANG_270 - 2, TAngulo.sc_ANG_270 + 2);
		Assert.Equal(-90f, Deg(-90f).GetGrados(), 3);
		Assert.True(Deg(-10f).EsNegativo());
	}

	[Fact]
	public void TheShortestDistanceCrossesZero()
	{
		Assert.Equal(20f, Deg(350f).GetDistancia(Deg(10f)).GetGrados(), 2);
		Assert.Equal(20f, Deg(10f).GetDistancia(Deg(350f)).GetGrados(), 2);
		Assert.True(Deg(350f).SentidoPositivoMasCercano(Deg(10f)));
		Assert.False(Deg(10f).SentidoPositivoMasCercano(Deg(350f)));
	}

	[Fact]
	public void ARangeThroughZeroHoldsBothEnds()
	{
		Assert.True(Deg(5f).EstaEntreDosAngulos(Deg(300f), Deg(30f)));
		Assert.True(Deg(30f).EstaEntreDosAngulos(Deg(300f), Deg(30f)));
		Assert.False(Deg(100f).EstaEntreDosAngulos(Deg(300f), Deg(30f)));
		// Swapped ends give the other arc, from 30 up to 300.
		Assert.True(Deg(100f).EstaEntreDosAngulos(Deg(30f), Deg(300f)));
	}
}
