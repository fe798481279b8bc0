/// <summary>
/// Plain data holders for joystick input: TDatosJoyIC keeps two axis values and eleven button
/// flags; TDatosJoyIN keeps six axes, two sliders, four POV flags and thirty-two buttons, with
/// CFlags per axis and slider.
/// </summary>
public class TDatosJoyIC
{
    public int[]       iEjes = new int[2];
    public bool[]      bBotones = new bool[11];

    public TDatosJoyIC(){} // CONSTRUCTOR....
} // TDATOSJOYIC....


public class TDatosJoyIN
{
    public int[]       aiEjes = new int[6];
    public CFlags[]    afEjes = Arrays.NewArray<CFlags>(6);
    public int[]       aiSliders = new int[2];
    public CFlags[]    afSliders = Arrays.NewArray<CFlags>(2);
    public CFlags[]    afPOV = Arrays.NewArray<CFlags>(4);
    public bool[]      abBotones = new bool[32];

    public TDatosJoyIN(){} // CONSTRUCTOR....
    
} // TDATOSJOYIN....
