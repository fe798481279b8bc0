/// <summary>
/// How an animal stands still.
/// </summary>
public enum TModoQuietoAnimal
{
	MQA_NINGUNO = 0,
	MQA_DE_PIE = 1,
	MQA_EN_AGUA = 2
}
