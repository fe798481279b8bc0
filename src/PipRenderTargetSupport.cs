/// <summary>
/// A world child that must get ready before a pip objective render and restore itself after it;
/// PipRenderTarget finds it with GetComponent on each child of the world.
/// </summary>
public interface PipRenderTargetSupport
{
    void PrePipObjectiveRender(int aScenario);

    void PostPipObjectiveRender(int aScenario);
}
