using System;

namespace CipherStudio.Services;

/// <summary>An admin sign-in: a salted PBKDF2-SHA256 hash (Base64) rather than the password.</summary>
public record AdminAccount
{
    public string Username { get; set; } = "";
    public string PasswordHash { get; set; } = "";
    public string Salt { get; set; } = "";
    public bool IsEnabled { get; set; } = true;
    public DateTimeOffset CreatedAt { get; set; }
}
