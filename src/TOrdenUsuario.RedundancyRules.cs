/*
 * Compares a previous and a current TOrdenUsuario through a fixed set of static predicates, and
 * gathers them in the lookup table s_apfRedundante, where each index from 0 to 354 picks one
 * predicate. Each predicate takes the two instances in the same order (previous first, current
 * second) and returns a bool. Some ignore both arguments and return a constant. Others compare one
 * field of each instance's shared u member: pBicho, pDummy, Pos, InfoPared or InfoPosiciones.
 * InfoParedSimilar is built from MismaPared plus a position check, so changing MismaPared changes
 * it too.
 */
using System;
using UnityEngine;

public partial class TOrdenUsuario
{
	public partial class Verbo
	{

	}

	/// <summary>
	/// The predicates below read only the member of u they need, so for a given table entry only
	/// that member has to hold meaningful data in both instances.
	/// </summary>
	public MyUnion u = new MyUnion();

	/// <summary>
	/// Reads neither argument, so it returns true even when either instance is null.
	/// </summary>
	static bool Siempre(TOrdenUsuario pOrdenAnterior, TOrdenUsuario pOrdenActual)
	{
		return true;
	}

	/// <summary>
	/// Like Siempre it reads neither argument, but always returns false.
	/// </summary>
	static bool Nunca(TOrdenUsuario pOrdenAnterior, TOrdenUsuario pOrdenActual)
	{
		return false;
	}

	/// <summary>
	/// Returns false exactly as Nunca does, so an Error entry and a Nunca entry give the same
	/// result when called; the names differ only as labels in the table.
	/// </summary>
	static bool Error(TOrdenUsuario pOrdenAnterior, TOrdenUsuario pOrdenActual)
	{
		return false;
	}

	/// <summary>
	/// Uses == on the two pBicho values, so the result follows whatever equality that type defines;
	/// both instances must be non-null because u is dereferenced on each.
	/// </summary>
	static bool MismoBicho(TOrdenUsuario pOrdenAnterior, TOrdenUsuario pOrdenActual)
	{
		return pOrdenAnterior.u.pBicho == pOrdenActual.u.pBicho;
	}

	/// <summary>
	/// Same pattern as MismoBicho, but applied to pDummy.
	/// </summary>
	static bool MismoDummy(TOrdenUsuario pOrdenAnterior, TOrdenUsuario pOrdenActual)
	{
		return pOrdenAnterior.u.pDummy == pOrdenActual.u.pDummy;
	}

	/// <summary>
	/// The tolerance for "equivalent" lives entirely in Misc.SonPosicionesEquivalentes; this method
	/// only passes it the two u.Pos values.
	/// </summary>
	static bool PosicionSimilar(TOrdenUsuario pOrdenAnterior, TOrdenUsuario pOrdenActual)
	{
		return Misc.SonPosicionesEquivalentes(pOrdenAnterior.u.Pos, pOrdenActual.u.Pos);
	}

	/// <summary>
	/// Compares only the pPared inside InfoPared and ignores InfoPared.Pos; InfoParedSimilar adds
	/// the position check on top of this.
	/// </summary>
	static bool MismaPared(TOrdenUsuario pOrdenAnterior, TOrdenUsuario pOrdenActual)
	{
		return pOrdenAnterior.u.InfoPared.pPared == pOrdenActual.u.InfoPared.pPared;
	}

	/// <summary>
	/// Checks exactly indices 0 and 1 of InfoPosiciones.Pos, so any later elements are ignored, and
	/// each Pos array needs at least two elements or indexing throws.
	/// </summary>
	static bool MismasPosiciones(TOrdenUsuario pOrdenAnterior, TOrdenUsuario pOrdenActual)
	{
		for (int i = 0; i < 2; i++)
		{
			// Uses exact Equals rather than the tolerance in SonPosicionesEquivalentes, and stops
			// at the first mismatch: equal Pos[0] but different Pos[1] returns false on the pass
			// where i is 1.
			if (!pOrdenAnterior.u.InfoPosiciones.Pos[i].Equals(pOrdenActual.u.InfoPosiciones.Pos[i]))
			{
				return false;
			}
		}
		// Reached only when both pairs matched.
		return true;
	}

	/// <summary>
	/// Because &amp;&amp; short-circuits, the positions are compared only when the walls already
	/// match; a different pPared returns false without reading InfoPared.Pos.
	/// </summary>
	static bool InfoParedSimilar(TOrdenUsuario pOrdenAnterior, TOrdenUsuario pOrdenActual)
	{
		return MismaPared(pOrdenAnterior, pOrdenActual) && Misc.SonPosicionesEquivalentes(pOrdenAnterior.u.InfoPared.Pos, pOrdenActual.u.InfoPared.Pos);
	}

	/// <summary>
	/// Static and filled once when the type initializes, so every TOrdenUsuario shares it. The
	/// comment beside each element is its index, and an entry is used as
	/// s_apfRedundante[k](previous, current). For example, k = 19 calls MismoBicho and k = 50 calls
	/// MismasPosiciones. Any k outside 0 to 354 throws IndexOutOfRangeException. Inserting or
	/// removing an element shifts every later index, so new predicates should replace an existing
	/// slot or be appended at the end.
	/// </summary>
	static s_apfRedundanteDelegate[] s_apfRedundante = new s_apfRedundanteDelegate[]
	{
	/*	0	*/	Error,
	/*	1	*/	Siempre,
	/*	2	*/	Siempre,
	/*	3	*/	Siempre,
	/*	4	*/	Siempre,
	/*	5	*/	Nunca,
	/*	6	*/	Nunca,
	/*	7	*/	Nunca,
	/*	8	*/	Nunca,
	/*	9	*/	Nunca,
	/*	10	*/	Nunca,
	/*	11	*/	Nunca,
	/*	12	*/	Nunca,
	/*	13	*/	Nunca,
	/*	14	*/	Error,
	/*	15	*/	Error,
	/*	16	*/	Error,
	/*	17	*/	Nunca,
	/*	18	*/	Nunca,
	/*	19	*/	MismoBicho,
	/*	20	*/	PosicionSimilar,
	/*	21	*/	Siempre,
	/*	22	*/	Error,
	/*	23	*/	Siempre,
	/*	24	*/	Siempre,
	/*	25	*/	Siempre,
	/*	26	*/	Error,
	/*	27	*/	Error,
	/*	28	*/	Error,
	/*	29	*/	Error,
	/*	30	*/	Error,
	/*	31	*/	Error,
	/*	32	*/	Error,
	/*	33	*/	Error,
	/*	34	*/	Error,
	/*	35	*/	Error,
	/*	36	*/	Error,
	/*	37	*/	Error,
	/*	38	*/	Error,
	/*	39	*/	Error,
	/*	40	*/	Error,
	/*	41	*/	Error,
	/*	42	*/	Error,
	/*	43	*/	MismoBicho,
	/*	44	*/	MismoBicho,
	/*	45	*/	Error,
	/*	46	*/	Error,
	/*	47	*/	Error,
	/*	48	*/	Error,
	/*	49	*/	Nunca,
	/*	50	*/	MismasPosiciones,
	/*	51	*/	Error,
	/*	52	*/	Error,
	/*	53	*/	Error,
	/*	54	*/	Error,
	/*	55	*/	Error,
	/*	56	*/	Error,
	/*	57	*/	Error,
	/*	58	*/	Error,
	/*	59	*/	Error,
	/*	60	*/	Error,
	/*	61	*/	Error,
	/*	62	*/	Error,
	/*	63	*/	MismoBicho,
	/*	64	*/	MismoBicho,
	/*	65	*/	Error,
	/*	66	*/	Error,
	/*	67	*/	Error,
	/*	68	*/	Error,
	/*	69	*/	Error,
	/*	70	*/	MismoBicho,
	/*	71	*/	Error,
	/*	72	*/	Error,
	/*	73	*/	Error,
	/*	74	*/	Error,
	/*	75	*/	Error,
	/*	76	*/	Error,
	/*	77	*/	MismoBicho,
	/*	78	*/	MismoBicho,
	/*	79	*/	Error,
	/*	80	*/	Error,
	/*	81	*/	Error,
	/*	82	*/	Error,
	/*	83	*/	Error,
	/*	84	*/	Error,
	/*	85	*/	Error,
	/*	86	*/	Error,
	/*	87	*/	Error,
	/*	88	*/	Error,
	/*	89	*/	Error,
	/*	90	*/	Error,
	/*	91	*/	Error,
	/*	92	*/	Error,
	/*	93	*/	Error,
	/*	94	*/	Error,
	/*	95	*/	Error,
	/*	96	*/	Error,
	/*	97	*/	Siempre,
	/*	98	*/	Error,
	/*	99	*/	InfoParedSimilar,
	/*	100	*/	InfoParedSimilar,
	/*	101	*/	InfoParedSimilar,
	/*	102	*/	PosicionSimilar,
	/*	103	*/	Error,
	/*	104	*/	Error,
	/*	105	*/	Error,
	/*	106	*/	Error,
	/*	107	*/	Siempre,
	/*	108	*/	Siempre,
	/*	109	*/	Error,
	/*	110	*/	Error,
	/*	111	*/	Error,
	/*	112	*/	Error,
	/*	113	*/	Error,
	/*	114	*/	Error,
	/*	115	*/	Error,
	/*	116	*/	Error,
	/*	117	*/	Nunca,
	/*	118	*/	Nunca,
	/*	119	*/	Error,
	/*	120	*/	Error,
	/*	121	*/	Siempre,
	/*	122	*/	Error,
	/*	123	*/	Error,
	/*	124	*/	Error,
	/*	125	*/	Error,
	/*	126	*/	Error,
	/*	127	*/	Error,
	/*	128	*/	Error,
	/*	129	*/	Error,
	/*	130	*/	Error,
	/*	131	*/	Error,
	/*	132	*/	Error,
	/*	133	*/	Error,
	/*	134	*/	Error,
	/*	135	*/	Error,
	/*	136	*/	Error,
	/*	137	*/	Error,
	/*	138	*/	Error,
	/*	139	*/	Error,
	/*	140	*/	Error,
	/*	141	*/	Error,
	/*	142	*/	Error,
	/*	143	*/	Error,
	/*	144	*/	Error,
	/*	145	*/	Error,
	/*	146	*/	Error,
	/*	147	*/	Error,
	/*	148	*/	Error,
	/*	149	*/	Error,
	/*	150	*/	Error,
	/*	151	*/	Error,
	/*	152	*/	Error,
	/*	153	*/	Error,
	/*	154	*/	Error,
	/*	155	*/	Error,
	/*	156	*/	Error,
	/*	157	*/	Error,
	/*	158	*/	Error,
	/*	159	*/	Error,
	/*	160	*/	Error,
	/*	161	*/	Error,
	/*	162	*/	Error,
	/*	163	*/	Error,
	/*	164	*/	Error,
	/*	165	*/	Error,
	/*	166	*/	Error,
	/*	167	*/	Error,
	/*	168	*/	Error,
	/*	169	*/	Error,
	/*	170	*/	Error,
	/*	171	*/	Error,
	/*	172	*/	Siempre,
	/*	173	*/	Error,
	/*	174	*/	Error,
	/*	175	*/	Error,
	/*	176	*/	PosicionSimilar,
	/*	177	*/	PosicionSimilar,
	/*	178	*/	PosicionSimilar,
	/*	179	*/	PosicionSimilar,
	/*	180	*/	Siempre,
	/*	181	*/	Siempre,
	/*	182	*/	Siempre,
	/*	183	*/	Siempre,
	/*	184	*/	Siempre,
	/*	185	*/	Error,
	/*	186	*/	MismoBicho,
	/*	187	*/	Error,
	/*	188	*/	MismoBicho,
	/*	189	*/	Error,
	/*	190	*/	Error,
	/*	191	*/	Error,
	/*	192	*/	MismoBicho,
	/*	193	*/	Error,
	/*	194	*/	Error,
	/*	195	*/	PosicionSimilar,
	/*	196	*/	Error,
	/*	197	*/	Error,
	/*	198	*/	Error,
	/*	199	*/	Error,
	/*	200	*/	Error,
	/*	201	*/	Error,
	/*	202	*/	Error,
	/*	203	*/	Error,
	/*	204	*/	Error,
	/*	205	*/	Error,
	/*	206	*/	Error,
	/*	207	*/	Error,
	/*	208	*/	Error,
	/*	209	*/	Error,
	/*	210	*/	Error,
	/*	211	*/	MismoBicho,
	/*	212	*/	InfoParedSimilar,
	/*	213	*/	InfoParedSimilar,
	/*	214	*/	InfoParedSimilar,
	/*	215	*/	InfoParedSimilar,
	/*	216	*/	MismoBicho,
	/*	217	*/	Nunca,
	/*	218	*/	Nunca,
	/*	219	*/	Error,
	/*	220	*/	Error,
	/*	221	*/	Error,
	/*	222	*/	Error,
	/*	223	*/	MismoBicho,
	/*	224	*/	Error,
	/*	225	*/	Error,
	/*	226	*/	Error,
	/*	227	*/	Error,
	/*	228	*/	Error,
	/*	229	*/	Error,
	/*	230	*/	Error,
	/*	231	*/	Error,
	/*	232	*/	PosicionSimilar,
	/*	233	*/	MismoBicho,
	/*	234	*/	Error,
	/*	235	*/	Siempre,
	/*	236	*/	Siempre,
	/*	237	*/	Nunca,
	/*	238	*/	Nunca,
	/*	239	*/	Nunca,
	/*	240	*/	Siempre,
	/*	241	*/	Siempre,
	/*	242	*/	Siempre,
	/*	243	*/	Siempre,
	/*	244	*/	MismoBicho,
	/*	245	*/	Siempre,
	/*	246	*/	Siempre,
	/*	247	*/	Nunca,
	/*	248	*/	Nunca,
	/*	249	*/	Nunca,
	/*	250	*/	Nunca,
	/*	251	*/	PosicionSimilar,
	/*	252	*/	PosicionSimilar,
	/*	253	*/	PosicionSimilar,
	/*	254	*/	PosicionSimilar,
	/*	255	*/	PosicionSimilar,
	/*	256	*/	Siempre,
	/*	257	*/	Siempre,
	/*	258	*/	Siempre,
	/*	259	*/	Siempre,
	/*	260	*/	Siempre,
	/*	261	*/	Siempre,
	/*	262	*/	Siempre,
	/*	263	*/	Siempre,
	/*	264	*/	Siempre,
	/*	265	*/	Siempre,
	/*	266	*/	Siempre,
	/*	267	*/	Siempre,
	/*	268	*/	Siempre,
	/*	269	*/	Siempre,
	/*	270	*/	Error,
	/*	271	*/	MismoBicho,
	/*	272	*/	MismoBicho,
	/*	273	*/	Error,
	/*	274	*/	Error,
	/*	275	*/	Siempre,
	/*	276	*/	Siempre,
	/*	277	*/	Nunca,
	/*	278	*/	Nunca,
	/*	279	*/	Nunca,
	/*	280	*/	Error,
	/*	281	*/	Error,
	/*	282	*/	Error,
	/*	283	*/	PosicionSimilar,
	/*	284	*/	Error,
	/*	285	*/	Error,
	/*	286	*/	MismoBicho,
	/*	287	*/	MismoBicho,
	/*	288	*/	Error,
	/*	289	*/	Error,
	/*	290	*/	Error,
	/*	291	*/	Error,
	/*	292	*/	Error,
	/*	293	*/	Error,
	/*	294	*/	Error,
	/*	295	*/	Error,
	/*	296	*/	Error,
	/*	297	*/	Error,
	/*	298	*/	Error,
	/*	299	*/	Error,
	/*	300	*/	Error,
	/*	301	*/	Siempre,
	/*	302	*/	Error,
	/*	303	*/	Error,
	/*	304	*/	Error,
	/*	305	*/	Error,
	/*	306	*/	Error,
	/*	307	*/	Error,
	/*	308	*/	Error,
	/*	309	*/	Error,
	/*	310	*/	Error,
	/*	311	*/	Error,
	/*	312	*/	Nunca,
	/*	313	*/	Nunca,
	/*	314	*/	Nunca,
	/*	315	*/	Error,
	/*	316	*/	Error,
	/*	317	*/	Error,
	/*	318	*/	Error,
	/*	319	*/	Error,
	/*	320	*/	Error,
	/*	321	*/	Siempre,
	/*	322	*/	Siempre,
	/*	323	*/	MismoBicho,
	/*	324	*/	Error,
	/*	325	*/	Error,
	/*	326	*/	Error,
	/*	327	*/	Error,
	/*	328	*/	Error,
	/*	329	*/	Error,
	/*	330	*/	Error,
	/*	331	*/	Siempre,
	/*	332	*/	Siempre,
	/*	333	*/	Siempre,
	/*	334	*/	Nunca,
	/*	335	*/	Nunca,
	/*	336	*/	Error,
	/*	337	*/	Error,
	/*	338	*/	Error,
	/*	339	*/	Error,
	/*	340	*/	Nunca,
	/*	341	*/	Nunca,
	/*	342	*/	Nunca,
	/*	343	*/	Nunca,
	/*	344	*/	Nunca,
	/*	345	*/	Siempre,
	/*	346	*/	Error,
	/*	347	*/	Error,
	/*	348	*/	Error,
	/*	349	*/	MismoBicho,
	/*	350	*/	Error,
	/*	351	*/	Error,
	/*	352	*/	Nunca,
	/*	353	*/	Error,
	/*	354	*/	Error,
		};



}
