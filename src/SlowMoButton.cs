/// <summary>
/// A ProgressButton subclass that adds no members of its own.
/// </summary>
public class SlowMoButton : ProgressButton
{

}
