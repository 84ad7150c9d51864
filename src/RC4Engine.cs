/// <summary>
/// Runs the RC4 stream cipher with the key given at construction: Encrypt turns InClearText into
/// CryptedText, and Decrypt does the reverse. Both use one routine, because XOR with the same
/// keystream undoes itself. Each call rebuilds the key schedule, so every text is processed from
/// the start of the keystream.
/// </summary>
public class RC4Engine {
	public string InClearText { get; set; }
	public string CryptedText { get; set; }

	private string key;

	public RC4Engine(string _key) {
		key = _key;
	}

	public void Encrypt() {
		CryptedText = Crypt(InClearText);
	}

	public void Decrypt() {
		InClearText = Crypt(CryptedText);
	}

	private string Crypt(string _text) {
		int[] s = new int[256];
		for(int i = 0; i < 256; ++i)
			s[i] = i;
		for(int i = 0, j = 0; i < 256; ++i) {
			// Key characters are added as numbers and reused cyclically when the key is shorter
			// than 256; & 255 keeps j inside the table.
			j = (j + s[i] + key[i % key.Length]) & 255;
			Swap(s, i, j);
		}
		char[] result = new char[_text.Length];
		for(int n = 0, i = 0, j = 0; n < _text.Length; ++n) {
			i = (i + 1) & 255;
			j = (j + s[i]) & 255;
			Swap(s, i, j);
			// Each character is XORed with a keystream value of 0..255, so only its low eight bits
			// change and the output has the same length as the input.
			result[n] = (char)(_text[n] ^ s[(s[i] + s[j]) & 255]);
		}
		return new string(result);
	}

	private static void Swap(int[] _s, int _i, int _j) {
		int t = _s[_i];
		_s[_i] = _s[_j];
		_s[_j] = t;
	}
}
