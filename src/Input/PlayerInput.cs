using UnityEngine.InputSystem;

/// <summary>
/// The controls class Unity generates from the project's input actions.
/// </summary>
public class PlayerInput
{
    public InputActionAsset asset { get; }

    public PlayerInput()
    {
        asset = InputActionAsset.FromJson(@"{ ""name"": ""PlayerInput"", ""maps"": [] }");
    }

    public void Enable() => asset.Enable();

    public void Disable() => asset.Disable();
}
