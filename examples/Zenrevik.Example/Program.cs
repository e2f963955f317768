// The library's example: resolves the public configuration and converts one amount the way a
// client does, online through the API service or locally when it cannot be reached.
// Usage: <base address> <ed-to-kc|kc-to-ed> <amount> <rate, ED per 100 KC> [locale, en-US by default]
using Zenrevik.ApiClient;
using Zenrevik.Core;

ConversionDirection? direction = args.Length < 4 ? null : args[1] switch
{
    "ed-to-kc" => ConversionDirection.EdToKc,
    "kc-to-ed" => ConversionDirection.KcToEd,
    _ => null,
};
if (direction is null)
{
    Console.Error.WriteLine("Usage: <base address> <ed-to-kc|kc-to-ed> <amount> <rate, ED per 100 KC> [locale]");
    return 2;
}

var locale = args.Length > 4 ? args[4] : "en-US";
using var httpClient = new HttpClient { BaseAddress = new Uri(args[0]), Timeout = TimeSpan.FromSeconds(3) };
var apiClient = new ZenrevikHttpApiClient(httpClient);

var configuration = await new PublicConfigProvider(apiClient).ResolveAsync();
Console.WriteLine($"Configuration {configuration.Config.ConfigVersion} from {configuration.Source}");

try
{
    var amount = LocalizedDecimalParser.ParsePositiveInput(args[2], locale, "amount");
    var rate = LocalizedDecimalParser.ParsePositiveInput(args[3], locale, "rate");
    var result = await new HybridConversionService(apiClient).ConvertAsync(new ConversionRequest(direction.Value, amount, rate));
    var conversion = result.Conversion;
    Console.WriteLine(
        $"{LocalizedNumberFormatter.Format(conversion.ResultAmount, locale)} {conversion.ResultUnit} ({result.Source}" +
        (result.FallbackReason is null ? ")" : $": {result.FallbackReason})"));

    if (conversion.ResultUnit == "KC" && !KcVoucherRules.IsValid(conversion.ResultAmount))
    {
        var nearest = KcVoucherRules.GetNearest(conversion.ResultAmount);
        string Show(decimal? value) => value is null ? "none" : LocalizedNumberFormatter.Format(value.Value, locale);
        Console.WriteLine($"Not a voucher value; nearest lower {Show(nearest?.Lower)}, upper {Show(nearest?.Upper)} KC");
    }

    return 0;
}
catch (ConversionException exception)
{
    Console.Error.WriteLine(exception.Message);
    return 1;
}
