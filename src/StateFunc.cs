/// <summary>
/// The enter, update and exit callbacks of one state; any of them may be null.
/// </summary>
public class StateFunc
{
    public delegate void EnterFunc(object[] param);
    public delegate void UpdateFunc(float delta);
    public delegate void ExitFunc();

    public EnterFunc enterFunc;
    public UpdateFunc updateFunc;
    public ExitFunc exitFunc;
}
