/// <summary>
/// Special info of an object that can stand in the inventory (CBicho's m_pvInfoEspecial):
/// CBicho.GetNumberInInventory asks it how many units it counts as.
/// </summary>
public interface IInventoryItem
{
	uint GetInventoryCount();
}
