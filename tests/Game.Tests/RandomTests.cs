/*
 * Seeds CRandom with strings and draws eight values, expecting equal seeds to repeat and different
 * seeds to differ.
 */
using Xunit;

public class RandomTests
{
	static uint[] Draw(string seed)
	{
		CRandom r = new CRandom();
		r.Init(seed);
		uint[] v = new uint[8];
		for (int i = 0; i < v.Length; i++)
			v[i] = r.GetRandUnsigned(5, 2);
		return v;
	}

	[Fact]
	public void TheSameSeedGivesTheSameSequenceWithinTheRange()
	{
		Assert.Equal(Draw("MISION1"), Draw("MISION1"));
		Assert.NotEqual(Draw("MISION1"), Draw("MISION2"));
		Assert.All(Draw("X"), u => Assert.InRange(u, 2u, 5u));
	}
}
