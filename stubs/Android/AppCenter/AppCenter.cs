// Stand-in for Microsoft.AppCenter, .Analytics and .Crashes: no network; events and error reports are kept in memory and written to the log (stderr and the app's Serilog log).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
            Log("Start " + string.Join(", ", services.Select(s => s.Name)));
        }

        internal static void Log(string message)
        {
            Console.Error.WriteLine("[AppCenter] " + message);
            Serilog.Log.Information("[AppCenter] {Message:l}", message);
        }

        internal static string Describe(IDictionary<string, string> properties)
        {
            return properties == null || properties.Count == 0 ? "" : " {" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + "}";
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        private static readonly List<KeyValuePair<string, IDictionary<string, string>>> events = new List<KeyValuePair<string, IDictionary<string, string>>>();

        // Every event tracked so far, in order.
        public static IReadOnlyList<KeyValuePair<string, IDictionary<string, string>>> Events
        {
            get
            {
                lock (events)
                {
                    return events.ToList();
                }
            }
        }

        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            lock (events)
            {
                events.Add(new KeyValuePair<string, IDictionary<string, string>>(name, properties == null ? null : new Dictionary<string, string>(properties)));
            }
            AppCenter.Log("Analytics event " + name + AppCenter.Describe(properties));
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public delegate IEnumerable<ErrorAttachmentLog> GetErrorAttachmentsCallback(ErrorReport report);

    public delegate void SentErrorReportEventHandler(object sender, SentErrorReportEventArgs e);

    public delegate void FailedToSendErrorReportEventHandler(object sender, FailedToSendErrorReportEventArgs e);

    public class ErrorAttachmentLog
    {
        private ErrorAttachmentLog(string text, string fileName)
        {
            Text = text;
            FileName = fileName;
        }

        public string Text { get; }

        public string FileName { get; }

        public static ErrorAttachmentLog AttachmentWithText(string text, string fileName)
        {
            return new ErrorAttachmentLog(text, fileName);
        }
    }

    public class ErrorReport
    {
        internal ErrorReport(Exception exception, IDictionary<string, string> properties, IReadOnlyList<ErrorAttachmentLog> attachments)
        {
            Exception = exception;
            Properties = properties;
            Attachments = attachments;
        }

        public Exception Exception { get; }

        public IDictionary<string, string> Properties { get; }

        public IReadOnlyList<ErrorAttachmentLog> Attachments { get; internal set; }
    }

    public class SentErrorReportEventArgs : EventArgs
    {
        public ErrorReport Report { get; internal set; }
    }

    public class FailedToSendErrorReportEventArgs : EventArgs
    {
    }

    public static class Crashes
    {
        private static readonly List<ErrorReport> reports = new List<ErrorReport>();

        public static GetErrorAttachmentsCallback GetErrorAttachments { get; set; }

        // A crash report counts as sent once written to the log; writing to the log does not fail, so FailedToSendErrorReport never fires.
        public static event SentErrorReportEventHandler SentErrorReport;

#pragma warning disable CS0067
        public static event FailedToSendErrorReportEventHandler FailedToSendErrorReport;
#pragma warning restore CS0067

        // Handled errors (TrackError) and crashes (ReportCrash) so far, in order.
        public static IReadOnlyList<ErrorReport> Reports
        {
            get
            {
                lock (reports)
                {
                    return reports.ToList();
                }
            }
        }

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
            Keep(new ErrorReport(exception, properties == null ? null : new Dictionary<string, string>(properties), attachments ?? new ErrorAttachmentLog[0]), "Handled error");
        }

        // What AppCenter does when the app dies of an exception: a crash report, with the attachments the app supplies.
        public static void ReportCrash(Exception exception)
        {
            var report = new ErrorReport(exception, null, new ErrorAttachmentLog[0]);
            GetErrorAttachmentsCallback callback = GetErrorAttachments;
            if (callback != null)
            {
                report.Attachments = (callback(report) ?? Enumerable.Empty<ErrorAttachmentLog>()).ToList();
            }
            Keep(report, "Crash");
            SentErrorReport?.Invoke(null, new SentErrorReportEventArgs { Report = report });
        }

        private static void Keep(ErrorReport report, string kind)
        {
            lock (reports)
            {
                reports.Add(report);
            }
            AppCenter.Log(kind + " " + report.Exception?.GetType().FullName + ": " + report.Exception?.Message + AppCenter.Describe(report.Properties)
                + (report.Attachments.Count > 0 ? " attachments: " + string.Join(", ", report.Attachments.Select(a => a.FileName)) : ""));
        }
    }
}
