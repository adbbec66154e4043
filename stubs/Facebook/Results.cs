// Stand-in for the Facebook SDK's answers (Facebook.Unity): see FB.cs.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	/// <summary>
	/// Only Error is offered here; the SDK's IResult also carries Cancelled, RawResult and
	/// ResultDictionary.
	/// </summary>
	public interface IResult
	{
		string Error { get; }
	}

	public interface ILoginResult : IResult
	{
	}

	public interface IShareResult : IResult
	{
	}

	public interface IGraphResult : IResult
	{
		Texture2D Texture { get; }
	}

	public interface IAppLinkResult : IResult
	{
		string Url { get; }
		string TargetUrl { get; }
		string Ref { get; }
		IDictionary<string, object> Extras { get; }
		IDictionary<string, object> ResultDictionary { get; }
	}

	/// <summary>
	/// A successful answer; an app-link answer finds no link.
	/// </summary>
	internal class Result : ILoginResult, IShareResult, IGraphResult, IAppLinkResult
	{
		public string Error { get; set; }
		public Texture2D Texture { get; set; }
		public string Url { get; set; } = string.Empty;
		public string TargetUrl { get; set; } = string.Empty;
		public string Ref { get; set; } = string.Empty;
		public IDictionary<string, object> Extras { get; set; } = new Dictionary<string, object>();
		public IDictionary<string, object> ResultDictionary { get; set; } = new Dictionary<string, object>();
	}
}
