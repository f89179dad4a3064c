using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using DALREREL.TORNEVEL.Core;

namespace DALREREL.TORNEVEL.Core.Migrations
{
    public partial class core : Migration
    {
    }
}
