// Version consola. No se usa por el momento. Es para implementar tema de eliminar pegotes en posiciones 3D del EdM
public class CPegotesMapa3D : CPegotesMapa
{
    public CPegotesMapa3D() : base()
    {
    }
    override public string GetBitmapName()
    {
        return null;
    }
}
