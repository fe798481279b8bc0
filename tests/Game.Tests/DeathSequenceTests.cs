using Xunit;

public class DeathSequenceTests
{
	// CMuerte plays the standing death (SEC_MORIR0-2) and then the lying sequence it maps to.
	[Fact]
	public void StandingDeathMapsToItsLyingSequence()
	{
		Assert.Equal((uint)Sequence.SEC_MUERTO_QUIETO, new CGestorEstadosLogicos().GetNumSecuenciaMuerto((uint)Sequence.SEC_MORIR0));
	}
}
