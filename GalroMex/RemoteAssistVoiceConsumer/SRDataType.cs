namespace GalroMex.RemoteAssistVoiceConsumer {
    using System;
    using System.Xml.Serialization;
    
    /// <remarks/>
    [System.SerializableAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3074")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.hp.com/hpiswebservices")]
    public enum SRDataType {
        
        /// <remarks/>
        assetAgent = 0,
        
        /// <remarks/>
        diagDiscovery = 1,
        
        /// <remarks/>
        diagResults = 2,
        
        /// <remarks/>
        activecheck = 3,
        
        /// <remarks/>
        activeFix = 4,
    }
}
