using System;

namespace DRATEREX.Town.Pets
{
    /// <summary>
    /// Sides a hotel room may take; a room can allow several.
    /// </summary>
    [Flags]
    public enum DirectionTypeEnum
    {
        None = 0,
        Left = 1,
        Right = 2
    }

    public enum SpecialRoomTypeEnum
    {
        Grass,
        HangSide,
        HangTop,
        Rectangle
    }

    public enum CakeToolTypeEnum
    {
        CakeBowl,
        CakeMold,
        CupcakeMold,
        CookieMole,
        PastryBag
    }

    /// <summary>
    /// The value indexes the bag art and the cake decoration.
    /// </summary>
    public enum PastryBagTypeEnum
    {
        Cream,
        Chocolate,
        Strawberry,
        Blueberry
    }
}
