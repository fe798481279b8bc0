public partial class CAcUsuario: CAcBase
{
}
