/*
 * Entity Framework Core context with five DbSets; its provider and connection come from the
 * options handed to the constructor, so they must be configured before it is created.
 */
using Microsoft.EntityFrameworkCore;
using OffRoadModel.Models;

namespace OffRoadModel {
    public class OffRoadModelContext : DbContext {
        public OffRoadModelContext(DbContextOptions<OffRoadModelContext> options) : base(options) {
        }

        public virtual DbSet<Users> Users { get; set; }

        public virtual DbSet<UsersCode> UsersCode { get; set; }

        public virtual DbSet<UserComment> UserComment { get; set; }

        public virtual DbSet<UserDynamic> UserDynamic { get; set; }

        public virtual DbSet<UserVoteInfo> UserVoteInfo { get; set; }
    }
}
