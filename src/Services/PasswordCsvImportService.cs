/*
 * Turns a password-export CSV file into vault items. ParseRows splits the whole text into rows of
 * fields, following the quoting rules. Read then treats the first row as a header and finds each
 * wanted column by any of its accepted names. It maps every later row that has at least one
 * non-empty field to a ProfileVaultItem. Header names match after trimming and lower-casing, and
 * any missing column other than password gives empty strings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace CipherStudio.Services;

/// <summary>
/// Reads the password export CSV that browsers and password managers write: a header row naming
/// name or title, url, username or login, password, and note or notes.
/// </summary>
public static class PasswordCsvImportService
{
    public static List<ProfileVaultItem> Read(string path)
    {
        var rows = ParseRows(File.ReadAllText(path));
        var header = rows.Count > 0 ? rows[0].Select(name => name.Trim().ToLowerInvariant()).ToList() : [];
        // FindIndex returns the first header column that equals any of the given names, or -1 when
        // none does; so for "name,title" the name column wins.
        int Column(params string[] names) => header.FindIndex(names.Contains);
        int title = Column("name", "title"), url = Column("url"), username = Column("username", "login"), password = Column("password"), notes = Column("note", "notes");
        // The password column is the only one whose absence stops the import.
        if (password < 0) throw new InvalidDataException("This CSV has no password column. Export your passwords again as CSV with a header row.");
        // A column index of -1, or a row shorter than the header, reads as an empty string instead
        // of throwing.
        string Field(List<string> row, int index) => index >= 0 && index < row.Count ? row[index] : "";
        // A blank line parses to a row holding one empty field, so the Where drops it. Titles fall
        // back to the trimmed URL when blank, and the other fields are kept untrimmed.
        return rows.Skip(1).Where(row => row.Any(field => field.Length > 0)).Select(row => new ProfileVaultItem
        {
            Title = string.IsNullOrWhiteSpace(Field(row, title)) ? Field(row, url).Trim() : Field(row, title).Trim(),
            Username = Field(row, username),
            Secret = Field(row, password),
            Notes = Field(row, notes)
        }).ToList();
    }

    // RFC 4180: quoted fields may hold commas, doubled quotes and line breaks.
    private static List<List<string>> ParseRows(string text)
    {
        var rows = new List<List<string>>();
        var row = new List<string>();
        var field = new StringBuilder();
        // Tracks whether the parser is inside a quoted field, where commas and line breaks are
        // plain text.
        var quoted = false;
        for (var i = 0; i < text.Length; i++)
        {
            var c = text[i];
            if (quoted)
            {
                // Inside quotes a doubled quote stands for one quote and skips its partner, so
                // "pa""ss" reads as pa"ss; a single quote ends the quoted part.
                if (c != '"') field.Append(c);
                else if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
                else quoted = false;
            }
            else if (c == '"') quoted = true;
            else if (c == ',') { row.Add(field.ToString()); field.Clear(); }
            else if (c == '\r' || c == '\n')
            {
                // CRLF is consumed as a single break, so Windows line endings do not produce empty
                // rows.
                if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                row.Add(field.ToString()); field.Clear();
                rows.Add(row); row = [];
            }
            else field.Append(c);
        }
        // Flushes the last row when the text does not end with a line break; text ending in a
        // break adds nothing more here.
        if (field.Length > 0 || row.Count > 0) { row.Add(field.ToString()); rows.Add(row); }
        return rows;
    }
}
