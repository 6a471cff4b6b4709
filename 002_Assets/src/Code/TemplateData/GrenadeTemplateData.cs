/*
 * Builds one grenade row from the CSV. It reads the item id, the function type given by name or
 * number, and an attribute table taken from columns named after GrenadeAttribute members; an empty
 * or non-numeric ItemId makes it throw.
 */
using System;
using Assets.Code.Models.Grenade;
using LumenWorks.Framework.IO.Csv;

namespace Code.TemplateData
{
    public class GrenadeTemplateData
    {
        public int ItemId;
        public GrenadeFunctionType FunctionId;
        public IntAttribute<GrenadeAttribute> Attribute;

        public static GrenadeTemplateData ParseFromCsv(CsvReader reader)
        {
            return new GrenadeTemplateData
            {
                ItemId = int.Parse(reader["ItemId"]),
                FunctionId = (GrenadeFunctionType)Enum.Parse(typeof(GrenadeFunctionType), reader["FunctionId"]),
                Attribute = IntAttribute<GrenadeAttribute>.ParseFromCsv(reader),
            };
        }
    }
}
