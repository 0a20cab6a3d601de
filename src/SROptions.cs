/// <summary>
/// Empty public class in the global namespace with no members.
/// </summary>
public class SROptions
{
}
