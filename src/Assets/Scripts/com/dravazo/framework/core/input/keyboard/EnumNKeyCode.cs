namespace Assets.Scripts.com.dravazo.framework.core.input.keyboard
{
    /// <summary>
    /// A typed character's upper-case code, so 'p' and 'P' are both P = 80. The arrows type no
    /// character and take Unity's KeyCode values.
    /// </summary>
    public enum EnumNKeyCode
    {

        BackSpace = '\b',

        Tab = '\t',

        Enter = '\n',

        Esc = 27,

        Space = ' ',

        Comma = ',',

        Period = '.',

        P = 'P',

        Up = 273,

        Down = 274,

        Right = 275,

        Left = 276
    }

}
