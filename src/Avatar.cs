/// <summary>
/// The avatar JSON of a member: thumb is the address of the picture.
/// </summary>
public class Avatar
{
    public string thumb;
}
