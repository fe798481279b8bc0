/*
 * Checks Base's C-style string compares, which stop after the given count, and four-character
 * handles packed first letter highest, so ABCD is 0x41424344.
 */
using Xunit;

public class CStringTests
{
	[Fact]
	public void ComparesStopAtTheLengthGivenAndAShorterStringSortsFirst()
	{
		Assert.Equal(0, Base.strnicmp("C:\\GAME\\DATA\\X.MSB", "c:\\game\\", 8));
		Assert.NotEqual(0, Base.strncmp("C:\\GAME\\DATA", "c:\\game\\", 8));
		Assert.True(Base.strncmp("AB", "ABC", 5) < 0);
		Assert.True(Base.strncmp("ABD", "ABC", 5) > 0);
		Assert.Equal(0, Base.strncmp("ABD", "ABC", 2));
	}

	[Fact]
	public void FourLetterHandlesTurnIntoTextAndBack()
	{
		Assert.Equal(0x41424344u, Base.Str2Fli("ABCD"));
		Assert.Equal("T001", Base.Fli2Str(Base.Str2Fli("T001")));
		// Fewer than four letters give 0.
		Assert.Equal(0u, Base.Str2Fli("ABC"));
	}
}
