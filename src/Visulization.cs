using UnityEngine;

/// <summary>
/// Drives particle emission rates from the audio spectrum each frame.
/// </summary>
public class Visulization : MonoBehaviour 
{
	public static Visulization instance;
	
	/// <summary>
	/// Particle Rate chạy ngoài màn hình chính
	/// </summary>
	public ParticleSystem particleOnMain;
	/// <summary>
	/// Particle Rate chạy trong màn hình chính
	/// </summary>
	public ParticleSystem particleOnPlayer;
	/// <summary>
	/// Khởi tạo để lấy dữ liệu ra
	/// </summary>
	public AudioSource aSource;
	
	/// <summary>
	/// Giá trị tối thiểu
	/// </summary>
	[Range(0, 10)]
	public float defaulHeight = 5;
	/// <summary>
	/// Giá trị tối đa
	/// </summary>
	[Range(0, 10)]
	public float defaulWidth = 100;
	/// <summary>
	/// Tỷ lệ tăng - có thể chỉnh
	/// </summary>
	[Range(0, 1000)]
	public float scaleHeight = 100;
	/// <summary>
	/// Tỷ lệ quét nhạc - có thể chỉnh
	/// </summary>
	[Range(0, 1000)]
	public float scaleMusicData = 5;
	
	/// <summary>
	/// Khởi tạo dữ liệu nhạc
	/// </summary>
	float[] musicData = new float[64];

	void Awake()
	{
		instance = this;
	}
	
	void Update()
	{
		if (particleOnMain != null || particleOnPlayer != null)
		{
			Spectrum();
		}
	}

	/// <summary>
	/// Quét nhạc và đổ vào Bar
	/// </summary>
	void Spectrum()
	{
		// Fills all 64 bins; the spectrum sample count must be a power of two, and 64 is.
		aSource.GetSpectrumData(musicData, 0, FFTWindow.BlackmanHarris);
		for (int i = 0; i < musicData.Length; i++)
		{
			// Boosts higher bins by i squared and caps the result at scaleMusicData.
			var height = Mathf.Clamp(musicData[i] * (scaleMusicData + (i * i)), 0, scaleMusicData);
			
			// Only the lowest bin sets emission; at i = 0 the added term is zero.
			if (i == 0)
			{
				height += i * scaleHeight * scaleHeight * scaleHeight;
				
				if (particleOnMain != null && particleOnMain.gameObject.activeSelf)
				{
					// With the defaults, a capped height of 5 gives an emission rate of 5 × 100 +
					// 5 = 505.
					particleOnMain.emissionRate = height * scaleHeight + defaulHeight;
				}
				
				if (particleOnPlayer != null && particleOnPlayer.gameObject.activeSelf)
				{
					particleOnPlayer.emissionRate = height * scaleHeight + defaulHeight;
				}
			}
		}
	}
}
