/*
 * Command-line entry point: picks an upload by its first argument and its exact argument count,
 * runs it on the shared Upload instance, and prints the result as indented JSON.
 */
using System;
using System.Text.Json;
using SoldeVex.PriveBex.Business.Upload;
using SoldeVex.PriveBex.Core.Application.Message;

var message = new SolreraMessage();
UploadResult result;
// A known command name with the wrong argument count falls through to the usage text and exit code
// 1.
if (args.Length == 10 && args[0] == "balance")
    result = Upload.Instance.UploadBalance(args[1], args[2], args[3], bool.Parse(args[9]), bool.Parse(args[8]), ref message, args[4], args[5], args[6], args[7]);
else if (args.Length == 9 && args[0] == "jurnal")
    result = Upload.Instance.UploadJurnal(args[1], args[2], args[3], bool.Parse(args[8]), bool.Parse(args[7]), ref message, args[4], args[5], args[6]);
else if (args.Length == 6 && args[0] == "initpaycumm")
    result = Upload.Instance.UploadInitPayCumm(args[1], args[2], args[3], bool.Parse(args[5]), bool.Parse(args[4]), ref message);
else
{
    Console.Error.WriteLine("usage: balance <table> <file> <token> <company> <year> <period> <clearFirst 0|1> <simulate> <force>");
    Console.Error.WriteLine("       jurnal <table> <file> <token> <company> <year> <period> <simulate> <force>");
    Console.Error.WriteLine("       initpaycumm <table> <file> <token> <simulate> <force>   (simulate, force: true|false)");
    return 1;
}
Console.WriteLine(JsonSerializer.Serialize(result, new JsonSerializerOptions() { WriteIndented = true }));
return 0;
