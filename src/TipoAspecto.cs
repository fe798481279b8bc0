/// <summary>
/// Appearance kinds, each with its value in a trailing comment. ASPECTO_DEFAULT is explicitly 0,
/// and each later member counts up by one to ASPECTO_PAREDROTA_BM at 50. ASPECTO_NASPECTOS follows
/// at 51, the number of real appearances, so it fits as a table size or an exclusive upper bound.
/// ASPECTO_INVALID is set to -1, outside that range, so a check such as 0 ≤ v &lt; 51 rejects it.
/// Adding a member before ASPECTO_NASPECTOS shifts every later value and makes the trailing
/// comments wrong.
/// </summary>
public enum TipoAspecto {ASPECTO_DEFAULT=0,		//0
						ASPECTO_QUEMADO,		//1
						ASPECTO_COLGANDO,		//2
						ASPECTO_NIEVE,			//3
						ASPECTO_BUZO,			//4
						ASPECTO_SEDUCTOR,		//5
						ASPECTO_OFICINISTA,		//6
						ASPECTO_CHINA,			//7
						ASPECTO_PRESO,			//8
						ASPECTO_MARINERO,		//9
						ASPECTO_NIEVE_ALIADO,	//10
						ASPECTO_OFICINISTA_ALE,	//11
						ASPECTO_METRALLERO,		//12 
						ASPECTO_FUSILERO,		//13
						ASPECTO_FRANCOTIRADOR,	//14
						ASPECTO_CABO,			//15
						ASPECTO_OFICIAL,		//16
						ASPECTO_MECANICO,		//17
						ASPECTO_SANITARIO,		//18
						ASPECTO_ALMIRANTE,		//19
						ASPECTO_OFICIAL_SS,		//20
						ASPECTO_SS,				//21
						ASPECTO_CORONEL,		//22
						ASPECTO_GRANADERO,		//23
						ASPECTO_METRALLERO_JAPO,//24	
						ASPECTO_FUSILERO_JAPO,  //25
						ASPECTO_FRANCOTIRADOR_JAPO,//26	
						ASPECTO_CABO_JAPO,		//27
						ASPECTO_OFICIAL_JAPO,	//28 
						ASPECTO_JAPO_RASO,		//29
						ASPECTO_JAPO_INFANTE,	//30
						ASPECTO_JAPO_MARINERO,	//31
						ASPECTO_JAPO_MECANICO,	//32
						ASPECTO_JAPO_PILOTO,	//33
						ASPECTO_JAPO_VIGIA,		//34
						ASPECTO_JAPO_CANIONERO,	//35
						ASPECTO_JAPO_CARCELERO,	//36
						ASPECTO_JAPO_IGNIFUGO,	//37
						ASPECTO_JAPO_CURRITO,	//38
						ASPECTO_JAPO_CASCO,		//39
						ASPECTO_METRALLERO_NIEVE, //40
						ASPECTO_CABO_NIEVE,		//41
						ASPECTO_OFICIAL_NIEVE,	//42
						ASPECTO_FRANCOTIRADOR_NIEVE, //43
						ASPECTO_FUSILERO_NIEVE, // 44
						ASPECTO_POSADO, // 45
						ASPECTO_PAREDROTA_LN, // 46
						ASPECTO_PAREDROTA_LB, // 47
						ASPECTO_PAREDROTA_PU, // 48
						ASPECTO_PAREDROTA_PD, // 49	
						ASPECTO_PAREDROTA_BM, // 50	

						ASPECTO_NASPECTOS, //51	

						ASPECTO_INVALID = -1};
