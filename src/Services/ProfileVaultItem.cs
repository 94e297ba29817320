/*
 * One stored entry with a title, login name, secret and notes, all empty by default.
 */
namespace CipherStudio.Services;

public class ProfileVaultItem
{
    public string Title { get; set; } = "";
    public string Username { get; set; } = "";
    public string Secret { get; set; } = "";
    public string Notes { get; set; } = "";
}
