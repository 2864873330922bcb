/*
 * Plain data holder for a user's id, name, surname and avatar URL, all set by the constructor and
 * writable afterwards.
 */
using GameSparks;

public class User
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string Surname { get; set; }
    public string AvatarUrl { get; set; }

    public User(string id, string name, string surname, string avatarUrl)
    {
        this.Id = id;
        this.Name = name;
        this.Surname = surname;
        this.AvatarUrl = avatarUrl;
    }
}
