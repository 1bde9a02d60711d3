/*
 * Offers a fixed list of JPEG quality levels and decides which are usable: all with a pro license,
 * otherwise only those up to the default.
 */
using System;
using System.Collections.Generic;

namespace VelreTix
{
	public class JpegQualityLevelsProvider
	{
		/// <summary>
		/// Standart default level (0-100)
		/// </summary>
		public const int Default = 80;
		
		private readonly ILicenseStatusProvider licenseStatusProvider;

		public JpegQualityLevelsProvider(ILicenseStatusProvider licenseStatusProvider)
		{
			this.licenseStatusProvider = licenseStatusProvider;
		}

		public IReadOnlyList<int> GetSupportedJpegQualityLevels()
		{
			return new[]
			{
				50,
				60,
				70,
				Default,
				90,
				95,
				100
			};
		}

		public string GetDisplayName(int level)
		{
			if (level < 0 || level > 100)
				throw new ArgumentOutOfRangeException(nameof(level));

			return level.ToString();
		}

		public bool IsAccessible(int level)
		{
			if (level < 0 || level > 100)
				throw new ArgumentOutOfRangeException(nameof(level));

			// Example: without pro, 80 passes and 90 fails; levels outside 0 to 100 throw first.
			return licenseStatusProvider.IsPro || level <= Default;
		}
	}
}
