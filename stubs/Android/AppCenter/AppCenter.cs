// Stand-in for Microsoft.AppCenter, .Analytics and .Crashes: no network; events and error reports are written to the log (stderr and the app's Serilog log).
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
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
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
        private ErrorAttachmentLog(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; }

        public static ErrorAttachmentLog AttachmentWithText(string text, string fileName)
        {
            return new ErrorAttachmentLog(fileName);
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
    }

    public class FailedToSendErrorReportEventArgs : EventArgs
    {
    }

    public static class Crashes
    {
        public static GetErrorAttachmentsCallback GetErrorAttachments { get; set; }

        // A crash report counts as sent once written to the log; writing to the log does not fail, so FailedToSendErrorReport never fires.
        public static event SentErrorReportEventHandler SentErrorReport;

#pragma warning disable CS0067
        public static event FailedToSendErrorReportEventHandler FailedToSendErrorReport;
#pragma warning restore CS0067

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null, params ErrorAttachmentLog[] attachments)
        {
            Write(new ErrorReport(exception, properties == null ? null : new Dictionary<string, string>(properties), attachments ?? new ErrorAttachmentLog[0]), "Handled error");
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
            Write(report, "Crash");
            SentErrorReport?.Invoke(null, new SentErrorReportEventArgs());
        }

        private static void Write(ErrorReport report, string kind)
        {
            AppCenter.Log(kind + " " + report.Exception?.GetType().FullName + ": " + report.Exception?.Message + AppCenter.Describe(report.Properties)
                + (report.Attachments.Count > 0 ? " attachments: " + string.Join(", ", report.Attachments.Select(a => a.FileName)) : ""));
        }
    }
}
