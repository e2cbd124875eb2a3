/// <summary>
/// Holds one IP address string together with one input string.
/// </summary>
public class InputQueueClass
{
    public string ip;
    public string input;
}
