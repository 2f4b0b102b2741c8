public enum ENUM_ShowInfoPlaceOrientation
{
    /// <summary>
    /// The four sides are 0 to 3. Original is 4 and Max is 5.
    /// </summary>
    UP = 0,
    Right = 1,
    Down = 2,
    Left = 3,
    Original = 4, //place in the pos of building which is default of unity 
    Max
}
