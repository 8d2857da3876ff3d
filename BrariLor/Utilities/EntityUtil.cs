/*
 * Helpers for GeoEntity collections. They flatten nested lists without duplicate Uuids, rebuild
 * typed entities from a standards dictionary keyed on "uim_type" (the key Bake.BakeGhObjects
 * groups by), create new Guids, and split a mixed list into one list per concrete type.
 */
using Rhino.Collections;
using Rhino.DocObjects;
using Rhino.Geometry;
using BrariLor.Models;
using BrariLor.Models.Areas;
using BrariLor.Models.Elements;
using BrariLor.Validations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace BrariLor.Utilities
{
    public static class EntityUtil
    {
        /// <summary>
        /// Keeps the first entity seen for each Uuid, in encounter order. Example: [[A, B], [B, C]]
        /// gives [A, B, C].
        /// </summary>
        public static List<GeoEntity> JoinLists(this List<List<GeoEntity>> entities)
        {
            List<GeoEntity> geoEntities = new List<GeoEntity>();

            List<Guid> ids = new List<Guid>();

            foreach (var entityList in entities)
            {
                foreach (var ent in entityList)
                {
                    if (!ids.Contains(ent.Uuid))
                    {
                        ids.Add(ent.Uuid);
                        geoEntities.Add(ent);
                    }
                }
            }

            return geoEntities;
        }

        /// <summary>
        /// A missing or unrecognised "uim_type" falls through to Streetscape. Every entity is
        /// rebuilt with null user data.
        /// </summary>
        public static GeoEntity RecreateUimEntity(ArchivableDictionary standards)
        {
            if (standards.GetString("uim_type") == "Plan")
                return new Plan(new BrariLor.Models.Properties(standards, null));
            if (standards.GetString("uim_type") == "District")
                return new District(new BrariLor.Models.Properties(standards, null));
            if (standards.GetString("uim_type") == "Block")
                return new Block(new BrariLor.Models.Properties(standards, null));
            if (standards.GetString("uim_type") == "Plot")
                return new Plot(new BrariLor.Models.Properties(standards, null));
            if (standards.GetString("uim_type") == "Footprint")
                return new Footprint(new BrariLor.Models.Properties(standards, null));
            if (standards.GetString("uim_type") == "Mobility")
                return new Mobility(new BrariLor.Models.Properties(standards, null));
            if (standards.GetString("uim_type") == "Infrastructure")
                return new Infrastructure(new BrariLor.Models.Properties(standards, null));
            if (standards.GetString("uim_type") == "Landscape")
                return new Landscape(new BrariLor.Models.Properties(standards, null));
            return new Streetscape(new BrariLor.Models.Properties(standards, null));
        }

        public static Guid GetIdentifier()
        {
            return Guid.NewGuid();
        }
        /// <summary>
        /// Matches exact runtime types, so a subclass of any listed type counts as unknown. All out
        /// lists are created first. The method returns false at the first unknown entity, leaving
        /// earlier entities sorted and later ones unvisited.
        /// </summary>
        public static bool DivideByType(List<GeoEntity> entities, out List<Plan> plans, out List<District> districts, out List<Block> blocks, out List<Plot> plots, out List<Footprint> footprints, out List<Mobility> mobilities, out List<Infrastructure> infrastructures, out List<Landscape> landscapes, out List<Streetscape> streetscapes)
        {
            plans = new();
            districts = new();
            plots = new();
            blocks = new();
            footprints = new();
            infrastructures = new();
            landscapes = new();
            mobilities = new();
            streetscapes = new();

            foreach (GeoEntity entity in entities)
            {
                if (entity.GetType() == typeof(Plan))
                    plans.Add(entity as Plan);
                else if(entity.GetType() == typeof(District))
                    districts.Add(entity as District);
                else if (entity.GetType() == typeof(Plot))
                    plots.Add(entity as Plot);
                else if (entity.GetType() == typeof(Block))
                    blocks.Add(entity as Block);
                else if (entity.GetType() == typeof(Footprint))
                    footprints.Add(entity as Footprint);
                else if (entity.GetType() == typeof(Infrastructure))
                    infrastructures.Add(entity as Infrastructure);
                else if (entity.GetType() == typeof(Landscape))
                    landscapes.Add(entity as Landscape);
                else if (entity.GetType() == typeof(Mobility))
                    mobilities.Add(entity as Mobility);
                else if (entity.GetType() == typeof(Streetscape))
                    streetscapes.Add(entity as Streetscape);
                else
                    return false;
            }
            return true;

        }
    }
}
