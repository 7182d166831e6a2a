/*
 * Lists the statuses a preview entry can carry, from Ready through Error.
 */
namespace RenomeadorPro.Core.Models;

public enum PreviewStatus
{
    Ready,
    Ignored,
    InvalidName,
    DuplicateTarget,
    Conflict,
    PermissionDenied,
    Error
}
