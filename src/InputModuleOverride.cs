using UnityEngine.EventSystems;

/***************************************************************
 * Input Module Override
 *
 * This input module make calls for keyboard, mouse and controller.
 ***************************************************************/
public class InputModuleOverride : StandaloneInputModule
{
    /// <summary>
    /// Holds whichever instance ran Awake last; each new Awake overwrites it.
    /// </summary>
    public static InputModuleOverride s_inputModuleOverride;

    protected override void Awake()
	{
		s_inputModuleOverride = this;
	}

    /***************
    * Function: Process. Called every Update.
    ***************/
    public override void Process()
    {
        // Only delegates, so behaviour matches StandaloneInputModule.
        base.Process();
    }
}
