/*
 * Builds the host by binding session options from the section named by SessionOptions.Key and
 * pointing both typed catalogue clients at RalreNo:Url, then installs the session middleware ahead
 * of the controllers.
 */
using Midavo.ArtigosFact.Models;
using Midavo.ArtigosFact.Services;
using Midavo.WebApps.StatelessSession;
using StatelessSessionOptions = Midavo.WebApps.StatelessSession.SessionOptions;

var builder = WebApplication.CreateBuilder(args);

// An empty body reaches the actions as null, and non-nullable model strings are not required.
builder.Services.AddControllers(options => {
    options.AllowEmptyInputInBodyModelBinding = true;
    options.SuppressImplicitRequiredAttributeForNonNullableReferenceTypes = true;
});
builder.Services.Configure<StatelessSessionOptions>(builder.Configuration.GetSection(StatelessSessionOptions.Key));
// A missing RalreNo:Url becomes an empty string, and new Uri throws on it, so startup fails at
// once.
var catalogueUrl = new Uri(builder.Configuration["RalreNo:Url"] ?? "");
builder.Services.AddHttpClient<OAuthService>(client => client.BaseAddress = catalogueUrl);
builder.Services.AddHttpClient<AppService>(client => client.BaseAddress = catalogueUrl);

var app = builder.Build();
// Registered before MapControllers, so it sits in the pipeline ahead of the controller endpoints.
app.UseStatelessSession<UserSession>();
app.MapControllers();
app.Run();
