/*
 * Starts the Web API: the OffRoadModelContext on MariaDB, made from the model at start, the
 * repositories, the service and the controllers, and the cookie sign-in that AuthenticationSMS uses.
 */
using CrossCountryApplet.Data.Models;
using CrossCountryApplet.Data.Repositories;
using CrossCountryApplet.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using OffRoadModel;

var builder = WebApplication.CreateBuilder(args);
var connection = builder.Configuration.GetConnectionString("OffRoadModel");
// AutoDetect opens a connection at start to read the server version, so the database server must
// be reachable before the app can start.
builder.Services.AddDbContext<OffRoadModelContext>(options => options.UseMySql(connection, ServerVersion.AutoDetect(connection)));
builder.Services.AddScoped<IDbContextHandleRepository, DbContextHandleRepository>();
builder.Services.AddScoped<ICrossCountryRepository, CrossCountryRepository>();
builder.Services.AddScoped<ICrossCountryService, CrossCountryService>();
// Empty bodies bind as null instead of getting a 400 from model binding, so the actions can answer
// such requests with their own code.
builder.Services.AddControllers(options => options.AllowEmptyInputInBodyModelBinding = true)
    .ConfigureApiBehaviorOptions(options => options.SuppressConsumesConstraintForFormFileParameters = true);
builder.Services.AddAuthentication("Cookies").AddCookie("Cookies");
OAuth.ApiHost = builder.Configuration["WeChatApiHost"];
JwtHelper.secret = builder.Configuration["JwtSecret"];

var app = builder.Build();
using (var scope = app.Services.CreateScope())
{
    // The schema is created from the model only when the database is missing; an existing database
    // is left as it is, with no migration.
    scope.ServiceProvider.GetRequiredService<OffRoadModelContext>().Database.EnsureCreated();
}
app.UseAuthentication();
app.MapControllers();
app.Run();
