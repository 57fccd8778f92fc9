using System;
using System.Collections.Generic;

namespace CelebGame.Core.Services
{
	public interface IAnswers
	{
		// "level{L}_{n}" (n from 1) -> the accepted answers
		Dictionary<string, List<String>> AllAnswers { get; set; }
	}
}
