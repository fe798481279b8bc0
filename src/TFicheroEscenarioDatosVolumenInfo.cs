/// <summary>
/// Holds a scenario volume's shape data read from a byte buffer. LoadPoly reads a uint side count,
/// the cap plane as x, y, z and distance floats, then one x, y float pair per side. LoadCylinder
/// reads the radius and then the height. Reads advance the parser in field order, so calls must
/// match the stored layout.
/// </summary>
public class TFicheroEscenarioDatosVolumenInfo
{
    public struct _VolCil
    {
		public float fRadio;
        public float fAltura;
    }
    
    public struct _VolPol
    {
        public uint nLados;
        public TPlane3 planeCap;
        public TVector2[] aVertices;
    }

    public _VolPol VolPol;
    public _VolCil VolCil;

    public void LoadPoly(ByteBufferParser aParser)
    {
        VolPol.nLados = aParser.ReadUint();
        VolPol.planeCap.x = aParser.ReadFloat();
        VolPol.planeCap.y = aParser.ReadFloat();
        VolPol.planeCap.z = aParser.ReadFloat();
        VolPol.planeCap.dist = aParser.ReadFloat();

        VolPol.aVertices = new TVector2[VolPol.nLados];
        for (uint i = 0; i < VolPol.nLados; ++i)
        {
            VolPol.aVertices[i].x = aParser.ReadFloat();
            VolPol.aVertices[i].y = aParser.ReadFloat();
        }
    }   

    public void LoadCylinder(ByteBufferParser aParser)
    {
        VolCil.fRadio = aParser.ReadFloat();  // Radio y
        VolCil.fAltura = aParser.ReadFloat(); // Altura z
    }
}
