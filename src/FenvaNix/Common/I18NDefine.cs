/*
 * Integer text keys for theme-related strings, declared as enum members with explicit values.
 */
namespace FenvaNix
{
    public static class I18NDefine
    {
        public enum Theme_Key
        {
            theme_unlock_tip_ti = 110004,
            ui_unlock_tip = 110005,
            theme_go_and_see = 110008,
        }
    }
}
