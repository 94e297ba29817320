namespace CipherStudio.Core.Ciphers;
