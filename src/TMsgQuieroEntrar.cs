/// <summary>
/// Message payload of MSG_QUIERO_ENTRAR: the character that wants to get into a vehicle's interior,
/// and the vehicle's answer (0 when it takes the character in and will send MSG_YA_HAS_ENTRADO).
/// </summary>
public class TMsgQuieroEntrar
{
	public CBicho pBicho;
	public int Error;
}
