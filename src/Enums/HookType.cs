/*
 * Names two hook kinds: one for headers, one for encryption.
 */
namespace Lleap.Common.Logger.Enums;

public enum HookType
{
    HEADER_HOOK,
    ENCRYPTION_HOOK,
}
