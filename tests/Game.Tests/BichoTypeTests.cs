/*
 * Checks CBicho.GetTPBFromString: names match whatever their case, TPB_NULO gives TPB_NULL, and
 * unknown or null names give TPB_ULTIMO.
 */
using Xunit;

public class BichoTypeTests
{
	[Fact]
	public void TypeNamesAreLookedUpCaseBlindAndUnknownNamesGiveTheLast()
	{
		Assert.Equal(TipoBicho.TPB_NULL, CBicho.GetTPBFromString("TPB_NULO"));
		Assert.Equal(TipoBicho.TPB_ASCENSOR_INTERESCENARIOS, CBicho.GetTPBFromString("tpb_ascensor_interescenarios"));
		Assert.Equal(TipoBicho.TPB_ULTIMO, CBicho.GetTPBFromString("TPB_NO_SUCH"));
		Assert.Equal(TipoBicho.TPB_ULTIMO, CBicho.GetTPBFromString(null));
	}
}
