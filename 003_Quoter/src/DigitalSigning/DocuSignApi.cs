using NLog;
using NLog.Fluent;
using Quoter.DigitalSigning;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Quoter.DigitalSigning
{
}
