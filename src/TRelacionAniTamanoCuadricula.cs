/*
 * Stores an animation name, two ints, a TipoCuadricula.Val and a second name; the constructor
 * copies its five arguments in order.
 */
using System.Resources;

public class TRelacionAniTamanoCuadricula
{
	public readonly string pszNombreAni;
	public int iAncho;
	public int iAlto;
	public TipoCuadricula.Val TipoCuadricula;
	public readonly string pszAniConArma;

	public TRelacionAniTamanoCuadricula(string aAni, int aW, int aH, TipoCuadricula.Val aT, string aCon){
		this.pszNombreAni = aAni;
		this.iAncho = aW;
		this.iAlto = aH;
		this.TipoCuadricula=aT;
		this.pszAniConArma = aCon;
	}
}
