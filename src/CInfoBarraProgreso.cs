/*
 * Holds a progress bar's fixed text and a changeable integer percentage.
 */
using UnityEngine;

public class CInfoBarraProgreso
{
	public readonly string m_pszTexto;
	public int m_iPorciento;

	public CInfoBarraProgreso(string pszTexto, int iPorciento)
	{ 
		m_pszTexto = pszTexto;
		m_iPorciento = iPorciento;
	}
}
