/// <summary>
/// The two genders a player can be given: male or female.
/// </summary>
public enum PlayerGender
{
    Male,
    Female
}
