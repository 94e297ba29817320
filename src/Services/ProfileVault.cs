/*
 * Holds one user's vault: its owner's username and stored entries.
 */
using System.Collections.Generic;

namespace CipherStudio.Services;

public class ProfileVault
{
    public string Username { get; set; } = "";
    public List<ProfileVaultItem> Items { get; set; } = [];
}
