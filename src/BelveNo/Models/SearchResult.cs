/*
 * Plain data shapes that RhymeRepository.Search fills from JSON: each hit has a type, text, link,
 * explicit flag and a list of extra typed links.
 */
using System;
using System.Collections.Generic;

namespace BelveNo.Models
{
	public class SearchResult
	{
		public int Id { get; set; }
		public string ResultType { get; set; }
		public string Text { get; set; }
		public string URL { get; set; }
		public List<AdditionalURL> AdditionalURLS { get; set; }
		public bool Explicit { get; set; }
	}
	public class AdditionalURL
	{
		public string Type { get; set; }
		public string Link { get; set; }
		public string Text { get; set; }
	}
}
