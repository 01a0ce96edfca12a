using prisaTor.Serialization;

/// <summary>
/// Its static constructor runs the shared startup routine once per AppDomain.
/// </summary>
internal class DeserializerBootstrap
{
    static DeserializerBootstrap() => NewWriter();

    internal static void NewWriter() => WrapperAdapterDeSerializer.PopAuthentication();

}
