<%@ Application Language="C#" Inherits="Jaldelor.Global" %>
