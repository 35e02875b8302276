/*
 * Snowflake animation modes: None, value 0 and the default, or Fade.
 */
namespace NorroNix.Enums;

public enum SnowflakeAnimation
{
    None,
    Fade
}
