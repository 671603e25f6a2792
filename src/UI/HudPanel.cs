/*
 * Builds a header-and-body text panel by cloning the game's objective panel. It removes that
 * panel's controller scripts and every text child except two fresh copies of its first text
 * element. When the template has no text, or the text has no parent, Clone destroys the partial
 * copy and returns null, so callers must handle null. The finished hierarchy is written to the
 * log.
 */
using RoR2.UI;
using StageTracker.Util;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace StageTracker.UI
{
    /// <summary>
    /// A text panel cloned from the stage objective UI so it sits beside it with the
    /// game's own frame art. The clone keeps two text children: a header and a body.
    /// </summary>
    public sealed class HudPanel
    {
        public GameObject Root;
        public HGTextMeshProUGUI Label;
        public HGTextMeshProUGUI Body;

        public static HudPanel Clone(ObjectivePanelController template, string panelName, string headerText)
        {
            // Parenting the copy to the template's own parent places it under the same parent,
            // beside the original.
            GameObject root = Object.Instantiate(template.gameObject, template.transform.parent);
            root.name = panelName;

            // DestroyImmediate is used rather than Destroy, because Destroy is deferred to the end
            // of the frame and the component searches below would still find these components.
            Object.DestroyImmediate(root.GetComponent<ObjectivePanelController>());
            HudObjectiveTargetSetter setter = root.GetComponent<HudObjectiveTargetSetter>();
            if (setter)
            {
                Object.DestroyImmediate(setter);
            }

            // Passing true includes inactive objects, so a hidden text element still counts.
            HGTextMeshProUGUI originalText = root.GetComponentInChildren<HGTextMeshProUGUI>(true);
            if (!originalText)
            {
                Object.DestroyImmediate(root);
                return null;
            }

            Transform labelParent = originalText.transform.parent;
            if (!labelParent)
            {
                Object.DestroyImmediate(root);
                return null;
            }

            // Both copies are made before stripping. The original text is their source, and the
            // loop below then removes it like any other extra child.
            HGTextMeshProUGUI label = Object.Instantiate(originalText.gameObject, labelParent).GetComponent<HGTextMeshProUGUI>();
            HGTextMeshProUGUI body = Object.Instantiate(originalText.gameObject, labelParent).GetComponent<HGTextMeshProUGUI>();

            // Strip the clone down to its two text children.
            bool destroyedAny = true;
            // Each pass deletes one child and then restarts the enumeration, because destroying a
            // child while iterating the transform would disturb the iteration. The loop ends on
            // the first pass that finds only label and body.
            while (destroyedAny)
            {
                destroyedAny = false;
                Transform extra = null;
                foreach (Transform child in labelParent)
                {
                    if (child != label.transform && child != body.transform)
                    {
                        extra = child;
                        destroyedAny = true;
                        break;
                    }
                }
                if (extra)
                {
                    Object.DestroyImmediate(extra.gameObject);
                }
            }

            foreach (HGTextMeshProUGUI text in new[] { label, body })
            {
                LanguageTextMeshController lang = text.GetComponent<LanguageTextMeshController>();
                if (lang)
                {
                    // This component sets its text from a language token, which would replace the
                    // header and body text written below.
                    Object.DestroyImmediate(lang);
                }
                LayoutElement layout = text.GetComponent<LayoutElement>();
                if (layout)
                {
                    Object.DestroyImmediate(layout);
                }
                // The font size is fixed at 12, with 6 as the minimum of the range TextMeshPro
                // uses if auto-sizing is on.
                text.fontSize = 12f;
                text.fontSizeMax = 12f;
                text.fontSizeMin = 6f;
                text.alignment = TextAlignmentOptions.TopLeft;
            }

            label.text = headerText;
            body.text = string.Empty;

            LogHierarchy(root.transform, 0);

            return new HudPanel
            {
                Root = root,
                Label = label,
                Body = body
            };
        }

        /// <summary>
        /// Writes each node indented two spaces per depth level, with its rect size rounded to
        /// whole units, e.g. "  Body size=180x40".
        /// </summary>
        private static void LogHierarchy(Transform node, int depth)
        {
            RectTransform rect = node as RectTransform;
            string size = rect != null ? $" size={rect.rect.width:F0}x{rect.rect.height:F0}" : string.Empty;
            Plugin.Log.LogInfo(new string(' ', depth * 2) + node.name + size);
            foreach (Transform child in node)
            {
                LogHierarchy(child, depth + 1);
            }
        }
    }
}
