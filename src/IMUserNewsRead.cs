/// <summary>
/// Holds only the newsID string of one news entry.
/// </summary>
public class IMUserNewsRead
{
    public string newsID;

    public IMUserNewsRead()
    {
        
    }
}
