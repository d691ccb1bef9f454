/*
 * Template data shapes: JSONTemplate pairs a template ID with its name, and JSONTemplatePackage
 * wraps a list of them as one serializable unit.
 */
using System;
using System.Collections.Generic;

namespace ModelsMobileCore
{
    public class JSONTemplate
    {
        public int TemplateID { get; set; }
        public String TemplateName { get; set; }
    }

    public class JSONTemplatePackage
    {
        public List<JSONTemplate> Templates { get; set; }
    }

}
