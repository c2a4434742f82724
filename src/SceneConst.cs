/// <summary>
/// Scene names; each value's name is the scene's name.
/// </summary>
public enum SceneConst
{
    Loading,
    ARBodyMenu,
    ARBodyAlbum,
    ARBook_1_HandsAndFeet,
    ARBook_3_Mouth
}
