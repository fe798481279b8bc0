/*
 * Checks CDynamicSet: ten inserts outgrow the size 8 in order, Saca keeps order and fails on an
 * absent item, and RemoveIndex fills a gap with the last item when true, shifting otherwise.
 */
using System.Linq;
using Xunit;

public class DynamicSetTests
{
	static object[] Items(CDynamicSet<object> set) => Enumerable.Range(0, set.Cuenta()).Select(set.GetElem).ToArray();

	[Fact]
	public void ASetGrowsPastItsSizeAndRemovesKeepingOrderOrMovingTheLast()
	{
		object[] o = Enumerable.Range(0, 10).Select(i => new object()).ToArray();
		CDynamicSet<object> set = new CDynamicSet<object>(8);
		foreach (object x in o)
			set.Inserta(x);
		Assert.Equal(o, Items(set));

		Assert.True(set.Saca(o[1]));
		Assert.False(set.Saca(o[1]));
		Assert.Equal(new[] { o[0], o[2], o[3], o[4], o[5], o[6], o[7], o[8], o[9] }, Items(set));

		set.RemoveIndex(0, true);
		Assert.Equal(new[] { o[9], o[2], o[3], o[4], o[5], o[6], o[7], o[8] }, Items(set));
		set.RemoveIndex(1, false);
		Assert.Equal(new[] { o[9], o[3], o[4], o[5], o[6], o[7], o[8] }, Items(set));
		// Index 7 lies past the seven items left, and the count stays 7.
		set.RemoveIndex(7, false);
		Assert.Equal(7, set.Cuenta());
	}
}
