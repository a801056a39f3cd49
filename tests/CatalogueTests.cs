/*
 * End-to-end checks of the catalogue routes. Each test starts a fresh App, signs in and calls the
 * application's /api routes. It then compares the returned codes, joined in answer order, with the
 * data the catalogue program reads from catalogue.json. Data unwraps the data member of the
 * application's answer envelope.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Nodes;

namespace Midavo.ArtigosFact.Tests;

public class CatalogueTests
{
    private static async Task<JsonNode> Data(Task<HttpResponseMessage> call) {
        return (await App.Read(await call))["data"]!;
    }

    private static string Codes(JsonNode list) {
        // For example, items with codes C01 then C02 give "C01,C02", so the answer's order matters
        // as well as its content.
        return string.Join(",", list.AsArray().Select(item => (string)item!["code"]!));
    }

    [Fact]
    public async Task CompanyAnswersTheUsersCompanies() {
        using var app = new App();
        var client = await app.SignIn();
        Assert.Equal("C01,C02", Codes(await Data(client.GetAsync("/api/company"))));
    }

    [Theory]
    [InlineData("class", "C01", "TOOL,PAINT")]
    [InlineData("sclass", "C02", "GRD")]
    [InlineData("nodes", "C01", "N1")]
    public async Task CompanyListsAnswerThatCompanysOwn(string list, string company, string expected) {
        using var app = new App();
        var client = await app.SignIn();
        // The list name in the route and the company query value choose which list of which
        // company is expected.
        Assert.Equal(expected, Codes(await Data(client.GetAsync($"/api/company/{list}?company={company}"))));
    }

    [Fact]
    public async Task AnEmptyCompanyAnswersAllFieldsRequired() {
        using var app = new App();
        var client = await app.SignIn();
        // An empty company value must be refused with 400 and the AllFieldsRequiredException
        // message before any catalogue call.
        var response = await client.GetAsync("/api/company/class?company=");
        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        Assert.Equal("All fields are required", (string)(await App.Read(response))["error"]!);
    }

    [Fact]
    public async Task ProductSearchWithoutBodyAnswersAllProducts() {
        using var app = new App();
        var client = await app.SignIn();
        // With no body the action receives null under AllowEmptyInputInBodyModelBinding, and the
        // answer must be every C01 product in stored order.
        Assert.Equal("H100,S200,P300", Codes(await Data(client.PostAsync("/api/product?company=C01", null))));
    }

    [Fact]
    public async Task ProductSearchFiltersByTextAndClass() {
        using var app = new App();
        var client = await app.SignIn();
        Assert.Equal("S200", Codes(await Data(client.PostAsJsonAsync("/api/product?company=C01", new { search = "SCREW" }))));
        // @class is needed because class is a C# keyword; it still serialises as "class", which
        // filters by class code.
        Assert.Equal("P300", Codes(await Data(client.PostAsJsonAsync("/api/product?company=C01", new { @class = "PAINT" }))));
    }

    [Fact]
    public async Task ProductUpsertAddsThenReplaces() {
        using var app = new App();
        var client = await app.SignIn();
        // Two passes share code X1: the first adds it and the second replaces it, so Single proves
        // no duplicate was left behind.
        foreach (var name in new[] { "Tape measure", "Tape measure 5m" }) {
            var product = new { code = "X1", name, @class = new { code = "TOOL" } };
            Assert.True((bool)await Data(client.PutAsJsonAsync("/api/product?company=C01", new { product })));
            var found = await Data(client.PostAsJsonAsync("/api/product?company=C01", new { search = "X1" }));
            Assert.Equal(name, (string)found.AsArray().Single()!["name"]!);
        }
    }

    [Fact]
    public async Task ProductUpsertWithoutCodeAnswersFalse() {
        using var app = new App();
        var client = await app.SignIn();
        // A product without a code is refused by the catalogue program, and the application
        // reports that refusal as data false.
        Assert.False((bool)await Data(client.PutAsJsonAsync("/api/product?company=C01", new { product = new { name = "No code" } })));
    }
}
