namespace GB28181.Net;

/// <summary>
///     SDP Media Types
/// </summary>
public enum SDPMediaTypesEnum
{
    /// <summary>
    /// Lowercase member names match the media tokens written in SDP "m=" lines, so renaming them
    /// changes the text produced.
    /// </summary>
    audio = 1,
    video = 2,
    application = 3,
    data = 4,
    control = 5,
}
