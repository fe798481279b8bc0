/*
 * Builds MSB text with CGenMsb, including a nested keyed block and a parenthesised list, then
 * parses it with the MSB manager to check every value comes back.
 */
using Xunit;

public class MsbWriterTests
{
	[Fact]
	public void WhatTheMsbWriterWritesIsParsedBack()
	{
		GameStart.Ensure();
		CGenMsb gen = new CGenMsb();
		gen.Init();
		gen.AbrirCorchete();
		gen.AddValStr_Comillas("two words", "NOMBRE");
		gen.AddValInt(-12, "N");
		gen.AddValFloat(0.75f, "F");
		gen.AddKeyToken("SUB");
		gen.AddValBool(true, "ON");
		gen.CerrarCorchete();
		gen.AddKeyToken("LISTA", CGenMsb.TPN_PARENTESIS);
		gen.AddValInt(4);
		gen.AddValInt(5);
		gen.CerrarParentesis();
		gen.CerrarCorchete();

		CMsb msb = Globals.g_pGestorCMsb.LoadMsbDesdeCadena(new ByteBuffer(gen.GetStrTodoElBuf())).GetMsb();
		Assert.Equal("two words", msb.FindKeyedStr("NOMBRE"));
		Assert.Equal(-12, msb.FindKeyedInt("N"));
		Assert.Equal(0.75f, msb.FindKeyedFloat("F"));
		Assert.True(msb.FindKey("SUB").FindKeyedBool("ON"));
		// ON was written only inside SUB, so the top level finds none and reads false.
		Assert.False(msb.FindKeyedBool("ON"));
		Assert.Equal(2, msb.FindKey("LISTA").GetNumIndexed());
		Assert.Equal(5, msb.FindKey("LISTA").GetByIndex(1).GetInt());
	}
}
