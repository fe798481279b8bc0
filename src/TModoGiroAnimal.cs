/// <summary>
/// How an animal turns (22 degree steps, on land or swimming).
/// </summary>
public enum TModoGiroAnimal
{
	MGA_NINGUNO = 0,
	MGA_PARADO_22_IZ = 1,
	MGA_PARADO_22_DER = 2,
	MGA_PARADO_22_IZ_NADAR = 3,
	MGA_PARADO_22_DER_NADAR = 4
}
