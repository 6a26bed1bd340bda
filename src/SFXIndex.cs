/// <summary>
/// Keys of SoundSFX's table. Star1 + i and Crown1 + i reach the second and third star and crown.
/// </summary>
public enum SFXIndex
{
    Click = 0,
    GamePlayInLobby = 1,
    UseJewelInLobby = 5,
    UseJewelInGame = 6,
    BonusTimeStart = 7,
    GetBonusJewel = 8,
    ResultPopupDefault = 9,
    ResultPopupStar1 = 10,
    ResultPopupCrown1 = 13,
    GameStartButtonCat = 16,
    GameStartButtonDog = 17
}
