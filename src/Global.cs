/// <summary>
/// Exposes one shared Messenger, created when the type initializes, for global use.
/// </summary>
public class Global
{
	public static Messenger Messenger = new Messenger();
}
