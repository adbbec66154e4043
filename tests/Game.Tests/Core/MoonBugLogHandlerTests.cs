/*
 * Installs MoonBugLogHandler as TrackLogger's logger, or calls it directly, then reads the logs
 * and errors EngineLoop collected. A tag given to the constructor prefixes each message in
 * brackets. Logs, warnings and errors all reach Logs, but only errors, asserts and exceptions
 * reach Errors. Exceptions appear without the tag.
 */
using System;
using UnityEngine;
using Xunit;

public class MoonBugLogHandlerTests
{
	[Fact]
	public void TrackLogRoutesThroughMoonBugByType()
	{
		EngineLoop.Reset();
		TrackLogger.Instance.Logger = new MoonBugLogHandler("Track");

		TrackLogger.Instance.Log("built 3");
		TrackLogger.Instance.LogWarning("slow");
		TrackLogger.Instance.LogError("no layer");

		Assert.Equal(new[] { "[Track] built 3", "[Track] slow", "[Track] no layer" }, EngineLoop.Logs);
		Assert.Equal(new[] { "[Track] no layer" }, EngineLoop.Errors);
	}

	[Fact]
	public void AssertsAndExceptionsAreLoggedAsErrors()
	{
		EngineLoop.Reset();
		MoonBugLogHandler lHandler = new MoonBugLogHandler("Track");

		lHandler.LogFormat(LogType.Assert, null, "lane {0} missing", 2);
		lHandler.LogException(new InvalidOperationException("queue full"), null);

		Assert.Equal(2, EngineLoop.Errors.Count);
		Assert.Equal("[Track] lane 2 missing", EngineLoop.Errors[0]);
		Assert.Contains("queue full", EngineLoop.Errors[1]);
		Assert.DoesNotContain("[Track]", EngineLoop.Errors[1]);
	}

	[Fact]
	public void BracesInAMessageReportTheFormatFaultAndKeepTheText()
	{
		EngineLoop.Reset();
		TrackLogger.Instance.Logger = new MoonBugLogHandler();

		// Log passes the text through unformatted, so the braces survive without an error.
		// LogFormat with no arguments fails to format, logs the raw text anyway, and reports a
		// Format Exception as an error.
		TrackLogger.Instance.Log("node {start}");
		Assert.Equal("node {start}", EngineLoop.Logs[EngineLoop.Logs.Count - 1]);
		Assert.Empty(EngineLoop.Errors);

		TrackLogger.Instance.Logger.LogFormat(LogType.Log, null, "node {start}");
		Assert.Equal("node {start}", EngineLoop.Logs[EngineLoop.Logs.Count - 1]);
		Assert.Contains(EngineLoop.Errors, l => l.Contains("Format Exception with message: node {start}"));
	}
}
