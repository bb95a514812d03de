using UnityEngine;

namespace TALNETRO
{
    /// <summary>
    /// One panel of the main scene; its object is shown while it is the open panel.
    /// </summary>
    public class Panel : MonoBehaviour
    {
        public PANEL type;
    }

    /// <summary>
    /// Keeps the open panel of the main scene: opening one hides the others. The opening counts as
    /// in progress until the end of the frame, so watchers see only a settled panel.
    /// </summary>
    public class PanelManager : MonoBehaviour
    {
        // The scene's panels, wired like the editor does.
        public Panel[] panels;

        private static PanelManager _instance;

        private PANEL _type = PANEL.START;
        private PANEL _lastType = PANEL.START;
        private Panel _currentPanel;
        private bool _openingNewPanel;

        public static PanelManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType(typeof(PanelManager)) as PanelManager;
                    if (_instance == null)
                    {
                        _instance = new GameObject("PanelManager").AddComponent<PanelManager>();
                    }
                }
                return _instance;
            }
        }

        public PANEL type
        {
            get { return _type; }
        }

        public PANEL lastType
        {
            get { return _lastType; }
        }

        // The open panel, or null when the scene has no panel of the open type.
        public Panel currentPanel
        {
            get { return _currentPanel; }
        }

        public bool OpeningNewPanel
        {
            get { return _openingNewPanel; }
        }

        void Awake()
        {
            if (_instance == null)
                _instance = this;
        }

        public void OpenPanel(PANEL panel)
        {
            _lastType = _type;
            _type = panel;
            _currentPanel = null;

            if (panels != null)
            {
                for (int i = 0; i < panels.Length; i++)
                {
                    bool open = panels[i].type == panel;
                    panels[i].gameObject.SetActive(open);
                    if (open)
                        _currentPanel = panels[i];
                }
            }

            _openingNewPanel = true;
        }

        void LateUpdate()
        {
            // Every Update of this frame has seen the opening; from now on the panel is settled.
            _openingNewPanel = false;
        }
    }
}
