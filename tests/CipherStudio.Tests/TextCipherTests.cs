/*
 * Drives the headless main window through the text ciphers, covering round trips for every method,
 * the classic Playfair example and the messages shown for bad input. Each test opens a fresh
 * window with an empty data folder. It picks a method by the picker's index, types into text
 * boxes, and presses buttons found by caption inside a panel. Results are read back from the
 * output boxes, and dialogs are read and closed with TakeMessage.
 */
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Input.Platform;
using Xunit;

namespace CipherStudio.Tests;

public class TextCipherTests
{
    /// <summary>
    /// Mixes case, digits, punctuation and the doubled letters in "Jazz fizz", so each method must
    /// carry all of them through a round trip.
    /// </summary>
    private const string Sentence = "Meet me at Dawn, 7 o'clock! Jazz fizz";

    [AvaloniaFact]
    public async Task Every_method_turns_a_sentence_into_ciphertext_and_back()
    {
        var window = TestApp.OpenWindow();
        window.Type("PlayfairKeywordTextBox", "Secret Keyword");
        // Picker indexes 0 to 10 cover 2 Playfair modes, 7 additional ciphers (2 to 8) and 2 Morse
        // modes (9 and 10).
        for (var index = 0; index < 11; index++)
        {
            if (index == 1) continue; // classic Playfair keeps letters only: see the next test
            window.Get<ComboBox>("MethodPickerComboBox").SelectedIndex = index;
            var (panel, prefix, encrypt, decrypt) = index < 2 ? ("PlayfairPanel", "Playfair", "Encrypt", "Decrypt")
                : index < 9 ? ("MoreCiphersPanel", "AdditionalCipher", "Encrypt", "Decrypt")
                : ("MorsePanel", "Morse", "Encode", "Decode");
            // Index 8 is the only method given an explicit parameter here, so the others run with
            // whatever the parameter box already holds.
            if (index == 8) window.Type("AdditionalCipherParameterTextBox", "a long password");
            // Only Morse mode 10 is expected to decode to the uppercase sentence; every other
            // method must return the input unchanged.
            var sentence = index == 10 ? "MEET ME AT DAWN, 7 O'CLOCK! JAZZ FIZZ" : Sentence;

            window.Type(prefix + "InputTextBox", Sentence);
            window.Click(panel, encrypt);
            var ciphertext = window.Text(prefix + "OutputTextBox");
            // The ciphertext must be non-empty and differ from the input, so a method that copies
            // its input through fails here.
            Assert.False(string.IsNullOrEmpty(ciphertext) || ciphertext == Sentence, $"method {index} gave '{ciphertext}'");
            window.Click(panel, "Swap");
            // Swap must move the output into the input box, which is what lets Decrypt run on the
            // ciphertext.
            Assert.Equal(ciphertext, window.Text(prefix + "InputTextBox"));
            window.Click(panel, decrypt);
            Assert.Equal(sentence, window.Text(prefix + "OutputTextBox"));
        }

        // After the loop the Morse panel still holds method 10's uppercase result, so that is what
        // Copy must place on the clipboard.
        window.Click("MorsePanel", "Copy");
        Assert.Equal("MEET ME AT DAWN, 7 O'CLOCK! JAZZ FIZZ", await window.Clipboard!.TryGetTextAsync());
        window.Click("MorsePanel", "Clear");
        // An empty box may read as null, so null is counted as empty.
        Assert.Equal(("", ""), (window.Text("MorseInputTextBox") ?? "", window.Text("MorseOutputTextBox") ?? ""));
    }

    [AvaloniaFact]
    public void Classic_playfair_follows_the_textbook_example()
    {
        var window = TestApp.OpenWindow();
        window.Get<ComboBox>("MethodPickerComboBox").SelectedIndex = 1;
        window.Type("PlayfairKeywordTextBox", "playfair example");
        window.Type("PlayfairInputTextBox", "Hide the gold in the tree stump");
        window.Click("PlayfairPanel", "Encrypt");
        // Spaces are removed before comparing, so any grouping of the output is accepted; the
        // ciphertext has 26 letters against the plaintext's 25.
        Assert.Equal("BMODZBXDNABEKUDMUIXMMOUVIF", window.Text("PlayfairOutputTextBox")!.Replace(" ", ""));
        window.Click("PlayfairPanel", "Swap");
        window.Click("PlayfairPanel", "Decrypt");
        // Decryption is expected to give back the plaintext's 25 letters in uppercase, with no
        // spaces and no extra letter.
        Assert.Equal("HIDETHEGOLDINTHETREESTUMP", window.Text("PlayfairOutputTextBox"));
    }

    [AvaloniaFact]
    public void Bad_keys_and_wrong_passwords_are_refused_with_a_message()
    {
        var window = TestApp.OpenWindow();
        window.Type("PlayfairInputTextBox", "text");
        // A keyword of only spaces must count as missing.
        window.Type("PlayfairKeywordTextBox", "   ");
        window.Click("PlayfairPanel", "Encrypt");
        Assert.Equal("Enter a Playfair keyword first.", window.TakeMessage());

        var cipher = window.Get<ComboBox>("AdditionalCipherComboBox");
        // Picker index 4 maps to additional cipher 2, which takes a rails count, so the word
        // "three" is refused.
        window.Get<ComboBox>("MethodPickerComboBox").SelectedIndex = 4;
        window.Type("AdditionalCipherInputTextBox", "Attack at dawn");
        window.Type("AdditionalCipherParameterTextBox", "three");
        window.Click("MoreCiphersPanel", "Encrypt");
        Assert.Equal("Enter a valid rails number.", window.TakeMessage());

        // 13 shares the factor 13 with 26, so the key "13,8" must be refused.
        cipher.SelectedIndex = 4;
        window.Type("AdditionalCipherParameterTextBox", "13,8");
        window.Click("MoreCiphersPanel", "Encrypt");
        Assert.Contains("coprime with 26", window.TakeMessage());

        cipher.SelectedIndex = 6;
        window.Type("AdditionalCipherParameterTextBox", "right password");
        window.Click("MoreCiphersPanel", "Encrypt");
        window.Click("MoreCiphersPanel", "Swap");
        window.Type("AdditionalCipherParameterTextBox", "wrong password");
        // Decrypting with a different password must raise a message, not produce wrong text.
        window.Click("MoreCiphersPanel", "Decrypt");
        Assert.Equal("The password is wrong, or the encrypted data was altered.", window.TakeMessage());
    }
}
