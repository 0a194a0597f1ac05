/// <summary>
/// Serializable board tuning numbers: FadeOutSpeed defaults to 5 and QuedaSpeed to 400.
/// </summary>
[System.Serializable]
public class BoardConfiguration {
    public int FadeOutSpeed = 5;
    public int QuedaSpeed = 400;
}
