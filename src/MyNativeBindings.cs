/// <summary>
/// Empty public class with no fields, methods or state of its own.
/// </summary>
public class MyNativeBindings
{
}
