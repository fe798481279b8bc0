/// <summary>
/// Bits of a vehicle's pressed-keys mask (the motor's RecibeEstadoTeclas), as CComporTanque writes
/// them as numbers: 1 up, 2 down, 4 left, 8 right, 64 turbo.
/// </summary>
public enum TTeclaMov : uint
{
	TE_ARR = 1,
	TE_ABA = 2,
	TE_IZQ = 4,
	TE_DER = 8,
	TE_TURBO = 64
}
